/*
 * Scenes that ScenesManager starts, updates every frame and destroys. The base class only toggles
 * isStart between Start and Destory.
 */
using UnityEngine;

public class Scenebase
{

    public bool isStart = false;//是否开始游戏
    public bool battleAction = false;//没有爆炸完则无法进行操作

    protected virtual void Init()
    {

    }

    public virtual void Start()
    {
        isStart = true;
    }

    public virtual void Update()
    {
    }

    public virtual void Destory()
    {
        isStart = false;
    }
}
