/*
 * Connects to an RPC server through a shared duplex client, then broadcasts the player's
 * horizontal and vertical input on every physics step, and sends jump, down and coin-update
 * commands. Calling connect() toggles the link: it closes an open connection, or else registers a
 * callback, connects, logs in and sends a coin update. Start must run before connect or any
 * broadcast, because Start is where the client is fetched.
 */
using GALNONIX.Rpc.Serialize;
using GALNONIX.Rpc.Tcp.Client.Duplex;
using System.Threading;
using UnityEngine;


public class StartClient : MonoBehaviour
{
    bool isConnected = false;
    public GameObject playerPrefab;
    RpcDuplexClient rpcClient;
    // The server that connect() opens, set by the host.
    public static string serverHost = "";
    public static int serverPort = 34;
    // Start is called before the first frame update
    void Start()
    {
        this.rpcClient = RpcDuplexClient.INSTANCE;
    }


    // Update is called once per frame
    void FixedUpdate()
    {
        float h = Input.GetAxis("Horizontal");
        float v = Input.GetAxis("Vertical");
        RpcParams rpcParams = new RpcParams();
        rpcParams.Cmd = (int)Cmd.init;

        rpcParams.V = v;
        rpcParams.H = h;

        // Input is read and packed on every step, but it is sent only after connect() has
        // succeeded.
        if (rpcClient != null && isConnected)
        {
            //通知广播自己的位置
            rpcClient.Service("LoginService.broadcast", rpcParams);
        }
         
    }
    public void connect()
    {
        Debug.Log(this.isConnected);
        if (this.isConnected)
        {
            this.isConnected = false;
            rpcClient.Close();
        }
        else
        {
            //监听
            rpcClient.Callback(new MyCallback());
            bool success = rpcClient.Connect(serverHost, serverPort);
            Debug.Log("login success:" + success);
            if (success)
            {
                Debug.Log("connect server success");
                this.isConnected = true;
              
             
                rpcClient.Service("LoginService.login");
                // Sleep blocks the calling thread for one second after login, before the coin
                // update goes out.
                Thread.Sleep(1000); 
                broadcast2AllClient((int)Cmd.updateCoin);
            }
        }
        
    }

    public void jump()
    { 
        broadcast2AllClient((int)Cmd.jump);
    }

    public void down()
    {
        broadcast2AllClient((int)Cmd.down);
    }

    /// <summary>
    /// Only Cmd is filled, so H and V go out as 0.
    /// </summary>
    private void broadcast2AllClient(int cmd)
    {
        RpcParams rpcParams = new RpcParams();
        rpcParams.Cmd = cmd;
        rpcClient.Service("LoginService.broadcast", rpcParams);
    }
}
