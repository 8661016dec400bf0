/*
 * Marks objects that the store created. Its Destroy, called from Resource.Destroy, deactivates a
 * singleton or pushes a pooled copy back onto its pool.
 */
using UnityEngine;
namespace alviRa.Unity.ResourceManagement
{

    public class ResourceObjectFlag : MonoBehaviour
    {

        internal bool isSingleton;

        internal GameObjectPool objectPool;

        internal void Destroy()
        {

            if(isSingleton)
            {

                gameObject.SetActive(false);

                return;

            }

            // Non-singleton flags are added only by GameObjectPool, which always sets objectPool.
            objectPool.Push(gameObject);

        }

    }

}
