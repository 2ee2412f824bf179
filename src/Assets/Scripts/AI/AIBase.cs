using UnityEngine;
using System.Collections;

public class AIBase : MonoBehaviour
{
	// Debugging Singluar Instnace (for real games, use an accessor or character controller component)
	public static AIBase instance
	{
		get;
		private set;
	}
	// Time the AI loop was last execute
	private float lastUpdateTime;
	// Frequency at which the AI loop in child classes is executed (e.g. 3 means 3 times per second)
	public float updateFrequency = 3.0f;
	// Array of Agent instances that the child class OnUpdateAI() function should be controlling / updating
	protected AICharacter[] agents;		
	
	/// <summary>
	/// Started once from Start and runs for the component's lifetime. Each call receives the
	/// seconds since the previous call.
	/// </summary>
	private IEnumerator UpdateAI()
	{
		while(true)
		{
			bool success = OnUpdateAI(Time.time - lastUpdateTime);
			lastUpdateTime = Time.time;
			if(success)
			{
				// On success it waits 1 / updateFrequency seconds, then one more frame. For
				// example, 3.0 gives about 0.33 s. On failure it retries on the next frame.
				yield return new WaitForSeconds(1.0f / updateFrequency);
			}
			yield return null;
		}
	}
	#region Unity
	protected virtual void Awake()
	{	
		instance = this;
	}
	
	protected virtual void Start()
	{
		FindAgents();
		StartCoroutine(UpdateAI());
	}
	#endregion
	
	#region Virtual Methods
	protected virtual bool OnUpdateAI(float deltaTime)
	{
		return(true);
	}
	
	protected virtual void FindAgents()	
	{		
	}
	#endregion
	
	#region Public Accessors
	/// <summary>
	/// Does nothing without an instance or agents. Only active agents within range are pushed,
	/// directly away from point.
	/// </summary>
	public static void ApplyGlobalImpulse(Vector3 point, float force, float range=3.0f)
	{
		if(null != instance)
		{
			if(instance.agents != null)
			{
				for(int i = 0; i < instance.agents.Length; i++)
				{
					if(instance.agents[i].gameObject.activeSelf)
					{
						Vector3 dir = instance.agents[i].character.hip.transform.position - point;
						if(dir.magnitude <= range)
						{
							// Force falls off linearly with distance. With range 3 at distance
							// 1.5, scaledForce is 0.5 × force, and at the edge it is zero.
							float scaledForce = (1.0f - Mathf.Clamp(dir.magnitude/range,0,1.0f))*force;
							instance.agents[i].character.AddImpulse(dir.normalized*scaledForce);
						}
					}					
				}
			}
		}
	}
	#endregion
}
