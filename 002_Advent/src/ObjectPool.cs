/*
 * Keeps reusable objects on a stack, so the most recently returned object is handed out first. The
 * GameObject variants also deactivate items on return and activate them on retrieval.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool<T>
{

    private Stack<T> stack;

    public ObjectPool()
    {
        stack = new Stack<T>();
    }

    public void PutObject(T obj)
    {
        stack.Push(obj);
    }

    public T GetObject()
    {
        if (stack.Count > 0)
        {
            return stack.Pop();
        }
        // An empty pool yields default(T), which is null for reference types.
        return default(T);
    }


    public void PutGameObject(T obj)
    {
        GameObject go = obj as GameObject;
        if (go == null)
        {
            // Thrown when obj is null or T is not a GameObject.
            throw new System.NullReferenceException();
        }

        go.SetActive(false);
        stack.Push(obj);
    }

    public GameObject GetGameObject(GameObject prefab = null, Transform parent = null)
    {
        GameObject go = null;

        if (stack.Count > 0)
        {
            go = stack.Pop() as GameObject;
        }
        else if (prefab != null)
        {
            // With the pool empty, a new instance is made from prefab under parent; with no prefab
            // the result is null.
            go = GameObject.Instantiate(prefab, parent);
        }

        if (go != null)
        {
            go.SetActive(true);
        }

        return go;
    }
}
