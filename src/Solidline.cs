/*
 * A MonoBehaviour that holds a reference to its owning PlayerEntity.
 */
using DG.Tweening;
using UnityEngine;

public class Solidline : MonoBehaviour
{
    public PlayerEntity own;
    public void UpdateStart()
    {
    }
    private void Update()
    {

    }
}
