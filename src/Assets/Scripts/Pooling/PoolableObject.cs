/*
 * Gives a pooled object a return timer. A finite lifetime starts the timer on each activation,
 * ReturnToPool(delay) restarts it, and when it expires the object hands itself back to the pool
 * that created it.
 */
using UnityEngine;

namespace gardador.Pooling
{
	public class PoolableObject : MonoBehaviour
	{		
		#region Variables
		internal PoolingManager.ObjectPool parentPool;
		internal bool isPooled;

		public float lifetime = Mathf.Infinity;

		private float returnToPoolDelay;
		#endregion		

		#region Unity
		private void OnEnable()
		{
			//Return to Pool Timer
			if(lifetime < Mathf.Infinity)
			{
				ReturnToPool(lifetime);
			}
		}
		private void Update()
		{
			// A delay of zero or less never triggers a return, so the timer only runs when it is
			// set to a positive value.
			if(returnToPoolDelay > 0)
			{
				returnToPoolDelay -= Time.deltaTime;
				if(returnToPoolDelay <= 0)
				{
					ReturnToPool();
				}
			}
		}
		#endregion

		#region Pool Functions
		public void ReturnToPool(float delay)
		{
			returnToPoolDelay = delay;
		}
		public void ReturnToPool()
		{
			// parentPool is set by the pool that created this object, and PoolObject ignores
			// repeat returns.
			parentPool.PoolObject(this);
		}
		#endregion

	}

}
