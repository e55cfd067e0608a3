/*
 * Starts a coroutine that sends a GET to the rank endpoint under serverUrl and logs the response
 * body or error. SendPost does the same for a form POST and also shows the result in txt.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MainTest : MonoBehaviour
{
	public Text txt;
	// Base address of the test server, ending in "/"; the run sets it.
	public static string serverUrl = "";

	[System.Obsolete]
	private void Start()
	{
		WWWForm wWWForm = new WWWForm();
		wWWForm.AddField("playerId", 25);
		wWWForm.AddField("name", "111");
		wWWForm.AddField("icon", "face-n");
		wWWForm.AddField("currentEntityID", 6);
		StartCoroutine(SendGet(serverUrl + "leap/public/api/crontab/rank"));
	}

	private void Update()
	{
	}

	[System.Obsolete]
	private IEnumerator SendPost(string _url, WWWForm _wForm)
	{
		WWW postData = new WWW(_url, _wForm);
		yield return postData;
		if (postData.error != null)
		{
			Debug.Log(postData.error);
			txt.text = postData.error;
		}
		else
		{
			Debug.Log(postData.text);
			txt.text = postData.text;
		}
	}

	[System.Obsolete]
	private IEnumerator SendGet(string _url)
	{
		WWW getData = new WWW(_url);
		// Yielding the WWW suspends the coroutine until the request completes, so error and text
		// are read only afterwards; a non-null error takes precedence over the body.
		yield return getData;
		if (getData.error != null)
		{
			Debug.Log(getData.error);
		}
		else
		{
			Debug.Log(getData.text);
		}
	}
}
