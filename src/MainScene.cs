/*
 * Adds no behaviour beyond Scenebase's Start and Update.
 */
using UnityEngine;

public class MainScene : Scenebase
{
    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }
}
