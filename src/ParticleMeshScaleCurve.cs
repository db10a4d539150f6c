 /*
  * Scales a particle system's mesh over time using three curves. Awake gives the renderer its own
  * copy of the mesh and keeps the unscaled vertices. OnEnable records the start time as now plus
  * the start delay. Update samples the curves at elapsed time divided by startLifetime and
  * rewrites each vertex as the original times that scale. Frames where the scale has not changed
  * are skipped.
  */
 using UnityEngine;

public class ParticleMeshScaleCurve : MonoBehaviour
{
	public AnimationCurve scaleX = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
	public AnimationCurve scaleY = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
	public AnimationCurve scaleZ = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
	
	private MeshRenderer MeshRendererCP;
	private MeshFilter MeshFilterCP;
	private Mesh mesh;
	private Vector3[] vertices;
	private Vector3[] originalVertices;
	private ParticleSystemRenderer ParticleSystemRendererCP;
	private ParticleSystem ParticleSystemCP;
	
	private float startTime;	
	private Vector3 scale = Vector3.one;
	private Vector3 preScale = Vector3.one;
	
	void Awake()
	{
		ParticleSystemCP = GetComponent<ParticleSystem>();
		ParticleSystemRendererCP = GetComponent<ParticleSystemRenderer>();
		
	
		// Instantiate makes a copy, so edits to the vertices change this copy rather than the
		// source mesh asset.
		mesh = Instantiate (this.ParticleSystemRendererCP.mesh) as Mesh;
		ParticleSystemRendererCP.mesh = mesh;
		
		originalVertices = new Vector3[mesh.vertices.Length];
		vertices = new Vector3[mesh.vertices.Length];
		for (int i = 0; i < mesh.vertices.Length; i++) 
		{
			originalVertices [i] = new Vector3(mesh.vertices [i].x, mesh.vertices [i].y, mesh.vertices [i].z);
		}
	}
	
	void OnEnable()
	{
		startTime = Time.time + ParticleSystemCP.startDelay;
	}
	
	void Update ()
	{
		// Example: with startDelay 0.5 and startLifetime 2, one and a half seconds after enabling
		// gives s = 0.5; before the delay ends, s is negative.
		float s = (Time.time - startTime) / ParticleSystemCP.startLifetime;
		scale = new Vector3(scaleX.Evaluate(s), scaleY.Evaluate(s), scaleZ.Evaluate(s));		
	
		if(scale == preScale)
		{
			return;
		}
		
		for (int i = 0; i < originalVertices.Length; i++) 
		{
			vertices[i] = new Vector3(originalVertices [i].x, originalVertices [i].y, originalVertices [i].z);
			vertices[i].Scale(scale);
			mesh.vertices = vertices;
		}

		preScale = scale;
	}
}
