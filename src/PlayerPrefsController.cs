/*
 * Wraps PlayerPrefs storage for progress and settings: the highest cleared stage, the title-screen
 * scroll offset, the control method and a cleared flag per stage. Every setter saves to disk at
 * once. The per-stage keys join StageStatus, ProjectController.version and the index, so a flag
 * stored under another version string reads as not cleared.
 */
using UnityEngine;

public class PlayerPrefsController : MonoBehaviour
{
    public ProjectController projectController;

    private string ClearedStage = "ClearedStage";
    private string TitlePlayerPosX = "TitlePlayerPosX";
    private string ControllMethod = "ControllMethod";
    private static string StageStatus = "StageStatus";

    public void DeleteAllPrefs(){
        PlayerPrefs.DeleteAll();
    }

    public int GetClearedStage(){
        return PlayerPrefs.GetInt(ClearedStage,0);
    }
    public void SetClearedStage(int index){
        PlayerPrefs.SetInt(ClearedStage,index);
        PlayerPrefs.Save();
    }

    public int GetTitlePlayerPosX(){
        return PlayerPrefs.GetInt(TitlePlayerPosX,0);
    }
    public void SetTitlePlayerPosX(int pos){
        PlayerPrefs.SetInt(TitlePlayerPosX,pos);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A stored 0 means true and 1 means false; with no key GetInt returns 0, so the default reads
    /// as true.
    /// </summary>
    public bool GetControllMethod(){
        return PlayerPrefs.GetInt(ControllMethod) == 0;
    }
    
    public void SetControllMethod(bool method){
        PlayerPrefs.SetInt(ControllMethod,method ? 0 : 1);
        PlayerPrefs.Save();
    }

    public static bool IsStageCleared(int index){
        // Example: index 3 with version v0.1 reads the key StageStatusv0.13.
        return PlayerPrefs.GetInt(StageStatus + ProjectController.version + index.ToString(), 0) == 1;
    }

    public static void SetStageCleared(int index){
        PlayerPrefs.SetInt(StageStatus + ProjectController.version + index.ToString(), 1);
        PlayerPrefs.Save();
    }
}
