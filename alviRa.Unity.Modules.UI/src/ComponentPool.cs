/*
 * Keeps inactive instances of a prefab, each wrapped in a UIComponent subclass, on a stack and
 * hands them out on demand. Pop activates one, creating it first if the stack is empty, and
 * subscribes its Return to onRecycle; Push detaches it and deactivates it. Every created instance
 * is also subscribed to onRelease, so Release reaches pooled and handed-out ones alike. After
 * that, returns through IComponentPool release the component instead of stacking it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace alviRa.Unity.Modules.UI;

/// <summary> UI组件池 </summary>
public class ComponentPool<T> : IComponentPool where T : UIComponent, new()
{
    public int count => stack.Count;

    private bool released;
    private Action onRelease;
    private Action onRecycle;

    private readonly Stack<T> stack;
    private readonly Transform parent;
    private readonly GameObject source;

    public ComponentPool(GameObject source, int initialNumber, Transform parent)
    {
        if (initialNumber < 0)
        {
            throw new Exception("ComponentPool: initialNumber 不能小于0");
        }

        stack = new Stack<T>(initialNumber);
        this.source = source;
        this.parent = parent;
        for (int i = 0; i < initialNumber; i++)
        {
            CreateComponent();
        }
    }

    public T Pop()
    {
        // Example: a pool built with 3 has count 3; the fourth Pop in a row finds it empty and
        // creates one first.
        if (count == 0)
            CreateComponent();

        var component = stack.Pop();
        component.OnPop();
        onRecycle += component.Return;
        return component;
    }

    public void Push(T component)
    {
        onRecycle -= component.Return;
        component.OnPush();
        stack.Push(component);
    }

    private void CreateComponent()
    {
        T component = new T
        {
            parent = parent,
            componentPool = this,
            gameObject = GameObject.Instantiate(source)
        };
        component.transform = component.gameObject.transform;
        component.transform.SetParent(parent, false);
        component.rectTransform = component.transform as RectTransform;

        component.OnCreated();
        component.OnPush();
        onRelease += component.Release;
        stack.Push(component);
    }

    public void Release()
    {
        stack.Clear();
        onRelease?.Invoke();
        released = true;
    }

    public void Recycle()
    {
        // Each Return unsubscribes itself during this call, which works because a delegate
        // invocation runs over the list captured when it started.
        onRecycle?.Invoke();
    }

    void IComponentPool.Push(UIComponent uiComponent)
    {
        if (!released)
            Push(uiComponent as T);
        else
            uiComponent.Release();
    }
}
