using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 简易内存池，可以被继承实现实例对象缓存，已获得更好的程序性能
/// </summary>
public class MemoryPool<T> where T : class{

	private  Queue<T> mobjs = new Queue<T>();
    private int mMaxSize = 10;
    /// <summary>
    /// 构造函数
    /// </summary>
    public MemoryPool(int maxSize=10)
    {
        mMaxSize = maxSize;
    }

    /// <summary>
    /// 获取一个指定对象
    /// </summary>
    public T Alloc()
    {
        // Returns null when the pool is empty; the caller must then create the object.
        T t = default(T);
        if (mobjs.Count > 0)
        {
            t = mobjs.Dequeue();
        }
        return t;
    }

    /// <summary>
    /// 回收对象
    /// </summary>
    public void Free(T t)
    {
        // Objects beyond mMaxSize are dropped; duplicates are not checked, so freeing one object
        // twice can hand it out twice.
        if (mobjs.Count< mMaxSize) mobjs.Enqueue(t);
    }

    /// <summary>
    /// 取得缓存的对象个数
    /// </summary>
    public int Count { get { return mobjs.Count; }}

    /// <summary>
    /// 清除所有缓存对象
    /// </summary>
    public void Dispose()
    {
        mobjs.Clear();
    }

}
