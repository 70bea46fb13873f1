// Stand-in for the studio's small shared types and namespaces (the studio's shared library, not shipped with the
// project): GameBC.LQBoolean, and the namespaces WJLib and WPFramework, which src/ imports (P921Inject.cs,
// P009Paster.cs) but takes no type from.
namespace GameBC
{
    /// <summary>Flag values stored in PlayerPrefs.</summary>
    public enum LQBoolean { LQFalse = 0, LQTrue = 1 }
}

namespace WJLib { }

namespace WPFramework { }
