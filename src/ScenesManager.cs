/*
 * Switches scenes. LoadScene destroys the current Scenebase, shows a loading prefab, picks the
 * music and starts a coroutine that loads the Unity scene asynchronously with activation held
 * back. Update, registered with APP by Init, raises a counted progress to 100 and then allows
 * activation. After the operation finishes, the coroutine removes the loading view and starts the
 * new Scenebase.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using YouYou;


public class ScenesManager : BaseClass<ScenesManager>
{

    public SceneMark currentMark;//当前场景
    AsyncOperation operation = null;//加载场景时的异步加载类
    bool isLoadIng = false;//正在加载的标记
    float currentProgress = 0f;//加载，目前是进度条

    GameObject loadingObj = null;//加载场景时显示的预制体
    Slider slider = null;//进度条
    Text progress = null;//加载进度显示

    public Scenebase scene;//当前场景
    //------------------------------------------------------------
    public void Init()
    {
        // Update runs only once Init has registered it with APP.
        BaseClass<APP>.Ins.OnReUpdate(Update);
    }
    /// <summary>
    /// 加载场景
    /// </summary>
    /// <param name="mark"></param>
    public void LoadScene(SceneMark mark, int id = 0, bool isDull = false)
    {
        Scenebase scene = null;
        // A GameScene is built for any mark.
        scene = new GameScene(id, isDull);
        LoadScene(mark, scene, id);
    }
    /// <summary>
    /// 加载场景
    /// </summary>
    /// <param name="mark"></param>
    public void LoadScene(SceneMark mark, Scenebase scene, int id = 0)
    {
        // A call made while loading is ignored, including the scene object passed in.
        if (isLoadIng) return;//正在加载退出        
        if (this.scene != null)
            this.scene.Destory();
        currentMark = mark;
        currentProgress = 0;
        this.scene = scene;
        //切换场景时要显示的东西
        ShowLoading(id);
        if (currentMark == SceneMark.Game)
        {
            SingletonObject<AudioController>.Ins.PlayBgm(BGMType.game);
        }
        else
        {
            SingletonObject<AudioController>.Ins.PlayBgm(BGMType.main);
        }
        // mark.ToString() must match the name of a Unity scene in the build.
        Coroutiner.Start(LoadAsync(mark.ToString()));//利用协程修改SceneManager,为了降低并降低耦合度
    }
    /// <summary>
    /// 加载场景的异步操作
    /// </summary>
    /// <param name="sceneName"></param>
    IEnumerator LoadAsync(string sceneName)
    {
        isLoadIng = true;

        operation = SceneManager.LoadSceneAsync(sceneName);
        // While activation is held, the operation does not finish, so the yield below waits until
        // Update sets allowSceneActivation.
        operation.allowSceneActivation = false;
        yield return operation;
        DestoryLoading();
        isLoadIng = false;
        //开启场景调取对象（MonoBehavior脚本）
        if (scene != null)
        {
            scene.Start();
        }
    }

    void Update()
    {
        if (isLoadIng && operation != null)//正在加载异步切换场景
        {
            if (currentProgress < 100)
            {
                // Progress is counted rather than read from the operation: 10 per frame takes 10
                // frames to reach 100, and activation is allowed on the following frame.
                currentProgress += 10;//加载进度条
                if (slider != null)
                {
                    slider.value = currentProgress / 100;
                    progress.text = "已加载：" + (int)currentProgress + "%";
                }
            }
            else
            {
                operation.allowSceneActivation = true;
                // Clears the load state once Unity reports full progress. The coroutine also
                // clears isLoadIng after its yield.
                if (operation.progress >= 1f)
                {
                    currentProgress = 100;
                    isLoadIng = false;
                    operation = null;
                }
            }

        }
        // The current Scenebase is updated every frame, even while its Unity scene is still
        // loading.
        if (scene != null)
        {
            scene.Update();
        }
    }

    /// <summary>
    /// 设置跳转场景时的动画界面
    /// </summary>
    void ShowLoading(int sceneid)
    {
        //设置显示的画布并实例化出来（现在的预制体是未编辑的）
        if (loadingObj == null)
        {
            // Built only when loadingObj is null. DestoryLoading nulls it, so every load
            // instantiates a fresh view.
            string path = "Canvas/LoadingView";
            GameObject LoadingObj = Resources.Load<GameObject>("Prefabs/UI/" + path);
            loadingObj = GameObject.Instantiate(LoadingObj);
            //获取属性
            slider = ObjUtils.FindChild<Slider>(loadingObj.transform, "Slider");
            progress = ObjUtils.FindChild<Text>(loadingObj.transform, "progress");
            progress.text = "已加载：" + 0 + "%";
            slider.value = 0;
        }
    }
    /// <summary>
    /// 销毁跳转场景动画
    /// </summary>
    void DestoryLoading()
    {
        ObjUtils.Destory(loadingObj);
        loadingObj = null;
        slider = null;
    }
}
