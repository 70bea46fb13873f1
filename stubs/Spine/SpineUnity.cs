// Stand-in for Spine's Unity components (SkeletonRenderer, SkeletonAnimation, SkeletonAnimator, SkeletonDataAsset; plug-in not shipped here): skeleton and state, no mesh.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class AtlasAsset : ScriptableObject
    {
        public Material[] materials = new Material[0];
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAsset[] atlasAssets = new AtlasAsset[0];
        public float scale = 0.01f;
        SkeletonData data;
        /// <summary>
        /// Builds an empty SkeletonData named after the asset once and keeps it until Clear; the
        /// runtime reads it from the asset's skeleton file.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet) => data ?? (data = new SkeletonData { Name = name });
        public void Clear() => data = null;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSkin : PropertyAttribute
    {
        public readonly string startsWith, dataField;
        public readonly bool includeNone, fallbackToTextField;
        public SpineSkin(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false)
        { this.startsWith = startsWith; this.dataField = dataField; this.includeNone = includeNone; this.fallbackToTextField = fallbackToTextField; }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public bool initialFlipX, initialFlipY;
        public bool valid;
        SkeletonData ownData;               // used when there is no data asset: an empty skeleton
        Skeleton _skeleton;
        int initializedFor;                 // instance id: a copy made by Instantiate rebuilds its own skeleton in Awake

        internal bool Ready => valid && initializedFor == GetInstanceID();
        public Skeleton skeleton { get { if (!Ready) Initialize(false); return _skeleton; } }
        public Skeleton Skeleton => skeleton;
        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;

        protected virtual void Awake() { if (!Ready) Initialize(true); }

        public virtual void Initialize(bool overwrite)
        {
            if (Ready && !overwrite) return;
            // With no data asset the runtime leaves the renderer invalid and builds no skeleton;
            // here an empty one is made.
            var data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : ownData ?? (ownData = new SkeletonData());
            _skeleton = new Skeleton(data) { flipX = initialFlipX, flipY = initialFlipY };
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") _skeleton.SetSkin(initialSkinName);
            valid = true; initializedFor = GetInstanceID();
            OnInitialized();
        }
        protected virtual void OnInitialized() { }

        public virtual void ClearState() { if (Ready) _skeleton.SetToSetupPose(); }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public float timeScale = 1f;
        public bool loop;
        [SerializeField] protected string _animationName;
        Spine.AnimationState _state;

        public Spine.AnimationState state { get { if (!Ready) Initialize(false); return _state; } }
        public Spine.AnimationState AnimationState => state;

        // Setting it plays that animation on track 0 (looping as the loop field says); empty clears track 0.
        public string AnimationName
        {
            get { var e = state.GetCurrent(0); return e?.animation.name; }
            set
            {
                if (_animationName == value && state.GetCurrent(0) != null) return;
                _animationName = value;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        protected override void OnInitialized()
        {
            _state = new Spine.AnimationState(new AnimationStateData(Skeleton.Data));
            if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
        }

        public override void ClearState() { base.ClearState(); _state?.ClearTracks(); }

        void Update()
        {
            if (Ready) _state.Update(Time.deltaTime * timeScale);
        }
    }

    // Driven by a Unity Animator in the real plug-in; here it only holds the skeleton.
    public class SkeletonAnimator : SkeletonRenderer { }
}
