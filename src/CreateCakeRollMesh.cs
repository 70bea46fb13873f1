/*
 * Builds a tube's side surface lying along the local X axis when Start runs, and writes it into
 * the attached MeshFilter. SetNewUV later rewrites only the texture coordinates. Both methods use
 * the same interleaved vertex layout, so m_SemicircleEdgeCount must not change between the two
 * calls or the UV count will no longer match the vertex count.
 */
using UnityEngine;

public class CreateCakeRollMesh : MonoBehaviour {

	public int m_SemicircleEdgeCount = 10;
	public float m_Diameter = 1;
	public float m_Length = 1;
	
	public float m_UvMinX = 0; 
	public float m_UvMaxX = 1;
	
	public float m_UvMinY = 0;
	public float m_UvMaxY = 1;

	/// <summary>
	/// Cached in Start. SetNewUV uses it too, so calling SetNewUV before Start has run hits a null
	/// reference.
	/// </summary>
	MeshFilter m_MeshFilter;
	
	void Start () {
		m_MeshFilter = GetComponent<MeshFilter>();
		CreateMesh();
	}
	
	void CreateMesh()
	{
		Vector3 startPoint = new Vector3(-m_Length * 0.5f,-m_Diameter * 0.5f,0);
		Vector3[] semicircle1Vertices = new Vector3[m_SemicircleEdgeCount + 1];
		for(int i = 0;i < semicircle1Vertices.Length;i++)
		{
			// Angles run from 0 to 360 degrees about X across edge count + 1 points, so the last
			// point repeats the first and the seam gets its own UV. For example, 10 edges give 11
			// points 36 degrees apart.
			Quaternion rotation = Quaternion.AngleAxis(360 * (i/(float)m_SemicircleEdgeCount),new Vector3(1,0,0));
			semicircle1Vertices[i] = rotation * startPoint;
		}
		
		Vector3 startPoint2 = new Vector3(m_Length * 0.5f,-m_Diameter * 0.5f,0);
		Vector3[] semicircle2Vertices = new Vector3[m_SemicircleEdgeCount + 1];
		for(int i = 0;i < semicircle2Vertices.Length;i++)
		{
			Quaternion rotation = Quaternion.AngleAxis(360 * (i/(float)m_SemicircleEdgeCount),new Vector3(1,0,0));
			semicircle2Vertices[i] = rotation * startPoint2;
		}
		
		// Even indices hold the ring at -length/2 and odd indices the ring at +length/2, so ring
		// point i sits at 2i and 2i+1.
		Vector3[] vertices = new Vector3[(m_SemicircleEdgeCount + 1) * 2];
		for(int i = 0;i < vertices.Length/2;i++)
		{
			vertices[i * 2] = semicircle1Vertices[i];
			vertices[i * 2 + 1] = semicircle2Vertices[i];
		}
		
		
		Vector2[] uvs = new Vector2[(m_SemicircleEdgeCount + 1) * 2];

		for(int i = 0;i < uvs.Length/2;i++)
		{
			// V runs from m_UvMinY to m_UvMaxY around the ring, while U is m_UvMinX at one end and
			// m_UvMaxX at the other.
			float u = m_UvMinY + (m_UvMaxY - m_UvMinY) * (i/(float)m_SemicircleEdgeCount);
			uvs[i * 2] = new Vector2(m_UvMinX,u);
			uvs[i * 2 + 1] = new Vector2(m_UvMaxX,u);
		}
		
		
		// Edge i gets two triangles, (2i, 2i+2, 2i+1) and (2i+1, 2i+2, 2i+3). With 10 edges this
		// gives 60 indices over 22 vertices.
		int[] triangles = new int[m_SemicircleEdgeCount * 2 * 3];
 
		
		for(int i = 0;i < m_SemicircleEdgeCount;i++)
		{
			int triangleIndex = i * 2 * 3;
			triangles[triangleIndex] = i * 2;
			triangles[triangleIndex + 1] = (i + 1) * 2;
			triangles[triangleIndex + 2] = i * 2 + 1;
			triangles[triangleIndex + 3] = i * 2 + 1;
			triangles[triangleIndex + 4] = (i + 1) * 2;
			triangles[triangleIndex + 5] = (i + 1) * 2 + 1;
		}
		
		// Vertices are assigned before triangles so that every index already refers to an existing
		// vertex.
		m_MeshFilter.mesh.vertices = vertices;
		m_MeshFilter.mesh.uv = uvs;
		m_MeshFilter.mesh.triangles = triangles;
	}
	
	public void SetNewUV(float minX,float maxX,float minY,float maxY)
	{
		m_UvMinX = minX;
		m_UvMaxX = maxX;
		m_UvMinY = minY;
		m_UvMaxY = maxY;
		
		Vector2[] uvs = new Vector2[(m_SemicircleEdgeCount + 1) * 2];
		for(int i = 0;i < uvs.Length/2;i++)
		{
			float u = m_UvMinY + (m_UvMaxY - m_UvMinY) * (i/(float)m_SemicircleEdgeCount);
			uvs[i * 2] = new Vector2(m_UvMinX,u);
			uvs[i * 2 + 1] = new Vector2(m_UvMaxX,u);
		}
		m_MeshFilter.mesh.uv = uvs;
	}
}
