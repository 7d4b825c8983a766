/*
 * Awake sets a 60 fps target and, on desktop players only, a 900x1600 window; Start then hands
 * StageNum to the GameController on the same object and starts it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ProjectController : MonoBehaviour
{
    public static string version = "v0.1";
    GameController gameController;
    public int StageNum;

    void Awake(){
        Application.targetFrameRate = 60;
        if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.LinuxPlayer){
            Screen.SetResolution(900,1600,false,60);
        }
    }

    void Start(){
        gameController = GetComponent<GameController>();
        // Runs before StartApplication so that call sees the inspector's StageNum.
        InitGameControllerVariables();
        gameController.StartApplication();
    }

    void InitGameControllerVariables(){
        gameController.StageNum = StageNum;
    }
}
