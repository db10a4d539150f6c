/*
 * Emits particles by distance travelled rather than by time. Init switches off the system's own
 * emission and records the start position. Each Update adds the distance moved to a running total
 * and emits one particle per 1/emissionRate units, spread along the path since the last frame,
 * each rotated about axisOfRotation to face the movement. The fractional remainder carries over to
 * the next frame. Disabling turns normal emission back on and clears live particles. Optionally
 * the renderer mesh's vertices are also spun every frame.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
[ExecuteInEditMode]
public class DistanceEmissionCustom : MonoBehaviour 
{
	// particle用
	private Vector3 _lastPosition;
	private float _stashDistance;
	private int _emitCount;
	private int _particleCount;
	public Vector3 meshDirection = Vector3.right;
	public Vector3 axisOfRotation = Vector3.up;
	
	// mesh用
	public bool rotateMesh;
	public float RotateMeshSpeed;
	
	
	void OnEnable()
	{
		Init();
	}

	void Start () 
	{
		Init();
    }

	private void Init()
	{
		this.particleSystem.enableEmission = false;
        _lastPosition = this.transform.position;
	}
	
	void OnDisable()
	{
		this.particleSystem.enableEmission = true;
		this.particleSystem.Clear(true);
	}
	
	void Update () 
	{
		_particleCount = this.particleSystem.particleCount;
		
		Vector3 diff = this.transform.position - _lastPosition;
		_stashDistance += diff.magnitude;
	
		// Example: with emissionRate 10 and 0.35 units stashed, FloorToInt(3.5) gives 3 particles,
		// and the subtraction after the loop leaves 0.05 units for the next frame.
		_emitCount = Mathf.FloorToInt(_stashDistance * this.particleSystem.emissionRate);
		
		Vector3 directionProjectionPanel = PanelProject(meshDirection, axisOfRotation);
		Vector3 diffProjectionPanel      = PanelProject(diff, axisOfRotation);
		
		// Vector3.Angle is unsigned (0 to 180), so the sign of the cross product along
		// axisOfRotation picks the turning side, giving a range of -180 to 180.
		float angle = Vector3.Angle(directionProjectionPanel, diffProjectionPanel);
		Vector3 cross = Vector3.Cross(directionProjectionPanel, diff);
		float dot = Vector3.Dot(cross, axisOfRotation);
		if(dot < 0f)
		{
			angle *= -1f;
		}
		
		//------------------------------------------------------------------------------
		// mesh
		//------------------------------------------------------------------------------
		if (rotateMesh == true) // Meshを回転させる処理 
		{
			if(this.gameObject.activeSelf == true)
			{			
				ParticleSystemRenderer MeshRenderer = this.gameObject.GetComponent<ParticleSystemRenderer>();
				
				if(MeshRenderer.mesh != null)
				{
					// Vertices are turned by RotateMeshSpeed degrees about meshDirection on every
					// frame, so the rotation builds up on the renderer's mesh.
					MeshRenderer.mesh.vertices = RotateMesh(MeshRenderer.mesh.vertices, RotateMeshSpeed);
				}
			}
		}
		
		
		
		//------------------------------------------------------------------------------
        // particle
		//------------------------------------------------------------------------------
        for(int j = 0; j < _emitCount; j++)
		{
            ParticleSystem.Particle particle = new ParticleSystem.Particle();
            float life = this.particleSystem.startLifetime;
            particle.lifetime = life;
            particle.startLifetime = life;
            // Particles are spaced evenly from the previous position toward the current one; j
            // starts at 0, so the first sits on the old position.
            particle.position = _lastPosition + diff * j / _emitCount;
            particle.size = this.particleSystem.startSize;
            particle.color = this.particleSystem.startColor;
            particle.velocity = Vector3.zero;
            particle.axisOfRotation = axisOfRotation;
            particle.rotation = angle;
            particle.angularVelocity = 0;

            this.particleSystem.Emit(particle);
        }
		
		_stashDistance -= (float)_emitCount / this.particleSystem.emissionRate;
        _lastPosition = this.transform.position;
	}
	
	// 法線から平面に投影したベクトル
	private Vector3 PanelProject(Vector3 v, Vector3 panelNormal)
	{
		return v - Vector3.Project(v, panelNormal);
 	}
	
	// mesh 回転処理
	private Vector3[] RotateMesh(Vector3[] org, float deg)
	{
		Quaternion q = Quaternion.AngleAxis(deg, meshDirection);
        Vector3[] vertices = new Vector3[org.Length];
        int i = 0;
        for (int count = org.Length; i < count; i++)
        {
            vertices[i] = q * org[i];
        }
		return vertices;
	}
}
