using UnityEngine;

/// <summary>
/// It has no fields and both Unity messages are empty, so adding it changes nothing.
/// </summary>
public class VideoController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
