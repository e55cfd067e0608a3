/*
 * Hides the effect about one second after each enable; OnEnable restarts the timer, so a reused
 * object gets a full second again.
 */
using UnityEngine;

/// <summary>
/// 金币特效：显示一段时间后隐藏，等 GameScene.ShowGoldAni 再次取用。
/// </summary>
public class GoldAni : MonoBehaviour
{
    private const float lifeTime = 1f;
    private float time;

    private void OnEnable()
    {
        time = 0;
    }

    private void Update()
    {
        time += Time.deltaTime;
        if (time >= lifeTime)
        {
            gameObject.SetActive(false);
        }
    }
}
