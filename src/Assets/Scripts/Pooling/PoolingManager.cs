/*
 * Keeps reusable objects organised as categories of pools, where each pool holds instances of one
 * PoolableObject prefab. On Awake the first manager becomes the static instance, numbers its
 * categories and preloads each pool. Callers then fetch objects through the static Get overloads,
 * by category index, by category and pool index, or by category name. A fetched object is inactive
 * and is tracked as active until PoolObject deactivates and re-queues it. Clear forces every
 * outstanding object back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace gardador.Pooling
{
   public class PoolingManager : MonoBehaviour
   {
       #region Unity Callbacks
       private void Awake()
       {
           // Only the first manager survives; any later one is destroyed immediately, before it
           // registers or preloads anything.
           if(null != instance)
           {
               DestroyImmediate(gameObject);
               return;
           }

           instance = this;

           if(persistent)
           {
               DontDestroyOnLoad(gameObject);
           }

           for(int i = 0; i < categories.Length; i++)
           {
               // IDs follow array order, so a category's ID equals the index that Get expects.
               categories[i].ID = i;
               categories[i].PreloadObjects(transform);
           }
       }
       #endregion

       [System.Serializable]
       public class ObjectPool
       {
           #region Variables
           [SerializeField]
           public string       name;
           [SerializeField]
           [HideInInspector]
           public int          ID;
           [SerializeField]
           public PoolableObject prefab;

           [SerializeField]
           private Queue<PoolableObject> pool;
           [SerializeField]
           private LinkedList<PoolableObject> active;

           internal Transform    parentObject;
           #endregion

           #region Public Methods
           /// <summary>
           /// Allocates the queue and list on first use. It then creates count copies, parents them
           /// under the pool's container, links each back to this pool and leaves them inactive.
           /// </summary>
           internal void CreateObjects(int count = 1)
           {
               if(null == pool)
               {
                   pool = new Queue<PoolableObject>();
               }
               if(null == active)
               {
                   active = new LinkedList<PoolableObject>();
               }

               for(int i = 0; i < count; i++)
               {
                   var o = Instantiate(prefab);
                   o.transform.parent = parentObject;
                   pool.Enqueue(o);
                   o.parentPool = this;
                   o.gameObject.SetActive(false);
               }
           }
           internal PoolableObject GetObject()
           {
               // An empty pool grows by one instance instead of failing, so a pool never runs dry
               // but can grow past its preload size.
               if(pool.Count == 0)
               {
                   CreateObjects();
               }

               // The object is handed out still inactive; the caller must position and activate
               // it.
               var o = pool.Dequeue();
               o.isPooled = false;
               active.AddLast(o);
               return o;
           }
           public void PoolObject(PoolableObject p)
           {
               // The isPooled flag turns a second return of the same object into a no-op, so it is
               // never queued twice.
               if(p.isPooled)
                   return;

               active.Remove(p);
               pool.Enqueue(p);
               p.isPooled = true;
               p.transform.parent = parentObject;
               p.gameObject.SetActive(false);
           }
           internal void ForceAllToPool()
           {
               // Each ReturnToPool removes the first node from active through PoolObject, so the
               // loop ends once the list is empty.
               while(active.Count != 0)
               {
                   active.First.Value.ReturnToPool();
               }
           }
           #endregion
       }

       [System.Serializable]
       public class ObjectPoolCategory
       {
           #region Variables
           [SerializeField]
           public string name;
           [SerializeField]
           [HideInInspector]
           public int    ID;
           [SerializeField]
           public ObjectPool[] pools;
           [SerializeField]
           private int preloadCount = 32;
           #endregion

           #region Public Methods
           public PoolableObject Get(int id)
           {
               if(id < 0 || id >= pools.Length)
               {
                   Debug.LogError("No such pool");
               }
               return pools[id].GetObject();
           }
           public PoolableObject GetRandom()
           {
               // Picks one of the category's pools uniformly at random.
               return pools[Random.Range(0, pools.Length)].GetObject();
           }
           public void ForceAllToPool()
           {
               for(int i = 0; i < pools.Length; i++)
               {
                   pools[i].ForceAllToPool();
               }
           }
          #endregion

          #region Internal Methods
          internal void PreloadObjects(Transform parent)
           {
               for(int i = 0; i < pools.Length; i++)
               {
                   // Each pool gets its own container under the manager, named after the category
                   // and pool, and is filled with preloadCount instances (32 by default).
                   var container = new GameObject(name + "/" + pools[i].name + "_container");
                   container.transform.parent = parent;
                   pools[i].parentObject = container.transform;
                   pools[i].CreateObjects(preloadCount);
               }
           }
          #endregion
      }
      
      #region Public Static Interface
      /// <summary>
      /// Returns an object from a random pool in the category. It logs and returns null when no
      /// manager exists or the index is out of range.
      /// </summary>
      public static PoolableObject Get(int catID)
      {
           if(null == instance)
           {
               Debug.LogError("Pooling manager doesn't exist");
               return null;
           }

           if(catID >= 0 && catID < instance.categories.Length)
           {
               return instance.categories[catID].GetRandom();
           }
           else
           {
               Debug.LogError("Invalid ID: " + catID);
           }

           return null;
       }
       public static PoolableObject Get(int catID, int poolID)
       {
           if(null == instance)
           {
               Debug.LogError("Pooling manager doesn't exist");
               return null;
           }

           if(catID < instance.categories.Length)
           {
               return instance.categories[catID].Get(poolID);
           }
           else
           {
               Debug.LogError("Invalid ID: " + catID);
           }

           return null;
       }

       public static PoolableObject Get(string category)
       {
           // An unknown name gives -1 from GetPoolIndex, so this call logs an invalid ID and
           // returns null.
           return(Get(GetPoolIndex(category)));
       }

       /// <summary>
       /// Searches categories, not pools, by exact name and returns the first match.
       /// </summary>
       public static int GetPoolIndex(string name)
       {
           for(int i = 0; i < instance.categories.Length; i++)
           {
               if(instance.categories[i].name == name)
               {
                   return i;
               }
           }
           return -1;
       }

       /// <summary>
       /// Sends every outstanding object in every pool back, deactivating each one.
       /// </summary>
       public static void Clear()
       {
           for(int i = 0; i < instance.categories.Length; i++)
           {
               instance.categories[i].ForceAllToPool();
           }
       }
       #endregion

      #region Variables
      private static PoolingManager instance;

      [SerializeField]
      private ObjectPoolCategory[]  categories;

      /// <summary>
      /// When set, the manager survives scene loads.
      /// </summary>
      public bool persistent = true;
      #endregion
   }
}
