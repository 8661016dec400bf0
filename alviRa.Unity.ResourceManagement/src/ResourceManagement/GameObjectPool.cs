/*
 * Keeps inactive copies of one loaded prefab on a stack so they can be handed out and taken back
 * instead of being instantiated each time. Each copy gets a hidden ResourceObjectFlag that points
 * back at this pool, which is how Resource.Destroy returns the copy through Push. Pop activates a
 * stored copy, or instantiates a new one when the stack is empty. Update only adds copies and
 * never removes any. Release destroys the stored copies and releases the prefab, so the pool
 * cannot be used afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
namespace alviRa.Unity.ResourceManagement
{

    internal class GameObjectPool
    {

        private GameObject source;
        private Stack<GameObject> stack;

        public int count { get => stack.Count; }

        public GameObjectPool( GameObject source, int initialNumber)
        {
            
            if (initialNumber < 0) throw new Exception("GameObjectPool: initialNumber 不能小于0");
            
            stack = new Stack<GameObject>(initialNumber);

            this.source = source;

            Update(initialNumber);

        }

        public void Update(int newCount)
        {

            // Only copies now on the stack are counted, not copies handed out. For example, a
            // target of 5 with 2 stored creates 3 more, and a target at or below the stored count
            // does nothing.
            int number = newCount - count;

            if (number < 1) return;

            for(int i = 0; i < number; ++i)
            {

                var newDuplication = CreateNewDuplication();

                newDuplication.SetActive(false);

                stack.Push(newDuplication);

            }

        }

        public GameObject Pop()
        {

            if(count == 0) return CreateNewDuplication();

            var duplication = stack.Pop();

            duplication.SetActive(true);

            return duplication;

        }

        public void Push(GameObject gameObject)
        {

            gameObject.SetActive(false);

            stack.Push(gameObject);

        }

        /// <summary>
        /// The copies waiting in the pool are destroyed and the prefab handle is released; copies in
        /// use stay.
        /// </summary>
        public void Release()
        {

            foreach(var duplication in stack) GameObject.Destroy(duplication);
            stack.Clear();
            stack = null;

            Addressables.Release(source);
            source = null;

        }

        private GameObject CreateNewDuplication()
        {

            var duplication = GameObject.Instantiate(source);

            var rof = duplication.AddComponent<ResourceObjectFlag>();

            rof.hideFlags = HideFlags.HideInInspector;

            rof.objectPool = this;

            return duplication;

        }

    }

}
