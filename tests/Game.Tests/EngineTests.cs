using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in's rules that the game's jobs rest on.
public class EngineTests
{
    class Recorder : MonoBehaviour
    {
        public List<string> calls = new List<string>();
        public int count;
        public GameObject inside;
        public GameObject outside;

        void Awake() => calls.Add("Awake");
        void OnEnable() => calls.Add("OnEnable");
        void Start() => calls.Add("Start");
        void Update() => calls.Add("Update");

        public IEnumerator WaitThenCount(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            count++;
        }
    }

    public EngineTests()
    {
        Engine.Reset();
    }

    [Fact]
    public void DestroyedObjectEqualsNullFromTheEndOfTheFrame()
    {
        var go = new GameObject("doomed");
        Object.Destroy(go);
        Assert.True(go != null);

        Engine.Frame(0.02f);

        Assert.True(go == null);
        Assert.DoesNotContain(go, Engine.Roots);
    }

    [Fact]
    public void StartRunsBeforeTheFirstUpdate()
    {
        var r = new GameObject("r").AddComponent<Recorder>();
        Assert.Equal(new[] { "Awake", "OnEnable" }, r.calls);

        Engine.Frame(0.02f);
        Engine.Frame(0.02f);

        Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "Update" }, r.calls);
    }

    [Fact]
    public void PlaceholderPrefabGrowsChildrenAndComponentsButAFilePrefabDoesNot()
    {
        string dir = Path.Combine(Path.GetTempPath(), "engine-tests-res");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "made.prefab.json"), "{\"name\":\"made\",\"children\":[{\"name\":\"a\"}]}");
        Engine.ResourcesPath = dir;

        GameObject blank = Object.Instantiate(Resources.Load<GameObject>("UI/missing"));
        Transform child = blank.transform.Find("panel/title");
        Assert.Equal("panel", child.parent.name);
        Assert.NotNull(child.GetComponent<Text>());

        GameObject made = Object.Instantiate(Resources.Load<GameObject>("made"));
        Assert.NotNull(made.transform.Find("a"));
        Assert.Null(made.transform.Find("b"));
        Assert.True(made.GetComponent<Text>() == null);
    }

    [Fact]
    public void InstantiateCopiesFieldsAndPointsInnerReferencesAtTheClones()
    {
        var outside = new GameObject("outside");
        var original = new GameObject("original").AddComponent<Recorder>();
        var inner = new GameObject("inner");
        inner.transform.SetParent(original.transform);
        original.count = 7;
        original.inside = inner;
        original.outside = outside;

        Recorder clone = Object.Instantiate(original);

        Assert.Equal(7, clone.count);
        Assert.Same(clone.transform.GetChild(0).gameObject, clone.inside);
        Assert.NotSame(inner, clone.inside);
        Assert.Same(outside, clone.outside);
    }

    [Fact]
    public void LoadSceneAsyncHoldsAtNinetyPercentThenDestroysAllButKeptRoots()
    {
        var kept = new GameObject("kept");
        Object.DontDestroyOnLoad(kept);
        var old = new GameObject("old");

        AsyncOperation op = SceneManager.LoadSceneAsync("Game");
        op.allowSceneActivation = false;
        Engine.Frame(0.02f);
        Engine.Frame(0.02f);
        Assert.Equal(0.9f, op.progress);
        Assert.False(op.isDone);
        Assert.True(old != null);

        op.allowSceneActivation = true;
        Engine.Frame(0.02f);

        Assert.True(op.isDone);
        Assert.True(old == null);
        Assert.True(kept != null);
    }

    [Fact]
    public void CoroutineResumesAfterWaitForSeconds()
    {
        var r = new GameObject("r").AddComponent<Recorder>();
        r.StartCoroutine(r.WaitThenCount(1f));

        for (int i = 0; i < 3; i++) Engine.Frame(0.25f);
        Assert.Equal(0, r.count);
        Engine.Frame(0.25f);
        Assert.Equal(1, r.count);
    }
}
