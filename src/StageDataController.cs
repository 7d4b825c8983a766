/*
 * Builds and edits the grid that GameController plays on: ObjectData holds one entry per object at
 * its anchor cell, and StageData is the per-cell view that SetStageData derives from it.
 * InitStageData prepares a level, while InitTitleStageData and ScrollStage build the scrolling
 * title strip with stage gates and a flag; each turns brick cells into randomly sized bricks
 * through GenerateBrickData. PrecludeObjects runs between these steps, keeping bricks from
 * PreObjectData that still fit and queuing the rest in DeleteObjectID, while new objects go to
 * AddObjectData. RotateStage turns the grid by 180 degrees and reports whether the player still
 * has room and footing; CompressObjectID and DeleteObject maintain object ids.
 */
using System.Collections.Generic;
using UnityEngine;


public class StageDataController : MonoBehaviour
{
    /// <summary>
    /// Indexed by ObjID type value, so every type used with it must be below 100. True marks types
    /// that act as walls; SetStageData uses it to span objects and RotateStage uses it to test
    /// footing.
    /// </summary>
    bool[] IsWall;
    public GameController gameController;

    /// <summary>
    /// Only the seven types set here count as walls; every other type stays false.
    /// </summary>
    void Awake (){
        IsWall = new bool[100];

        // grass4: 1
        IsWall[ObjID.Brick] = true;
        //grass1: 2
        IsWall[ObjID.Stone] = true;
        //brick: 3
        IsWall[ObjID.Ice] = true;

        //stone_wall: 4
        IsWall[ObjID.BreakableStone] = true;
        //stone_floor: 5
        IsWall[ObjID.Overturn] = true;

        //grass5: 92
        IsWall[ObjID.Stopper] = true;
        //grass3: 82
        IsWall[ObjID.BanWall] = true;
    }

    /// <summary>
    /// Prepares a level from ObjectData, expecting PreObjectData to hold the previous grid. With
    /// takeOver false it also queues a BreakableStone copy at the goal cell in AddObjectData.
    /// </summary>
    public void InitStageData (bool takeOver) {
        gameController.AddObjectData.Clear();
        gameController.DeleteObjectID.Clear();

        bool isPlayerSet = false, isGoalSet = false;
        int w = gameController.StageSizeW, h = gameController.StageSizeH;
        // A fresh StageData holds only the brick cells unrolled below, which PrecludeObjects and
        // GenerateBrickData then read.
        gameController.StageData = new GameController.StageDataUnit[w,h];
        // Stamps x and y on every ObjectData entry before the scan, so entries copied later carry
        // their coordinates.
        SetObjectDataPos();

        // 初期化
        for(int i = 0; i < w; i++){
            for(int j = 0; j < h; j++){
                if(gameController.ObjectData[i,j].type == ObjID.Player){
                    isPlayerSet = true;
                    gameController.PlayerX = i;
                    gameController.PlayerY = j;
                }
                if(gameController.ObjectData[i,j].type == ObjID.Goal){
                    isGoalSet = true;
                    gameController.GoalX = i;
                    gameController.GoalY = j;
                }

                // Bricks are unrolled into StageData, size cells toward higher x for direction 0
                // or toward higher y otherwise, then removed from ObjectData so they can be
                // rebuilt as fresh bricks. Example: a brick at (3,5) with direction 0 and size 3
                // fills (3,5), (4,5) and (5,5).
                if(gameController.ObjectData[i,j].type == ObjID.Brick){
                    if(gameController.ObjectData[i,j].direction == 0){
                        for(int x = i; x < i + gameController.ObjectData[i,j].size; x++){
                            gameController.StageData[x,j].type = gameController.ObjectData[i,j].type;
                        }
                    } else {
                        for(int y = j; y < j + gameController.ObjectData[i,j].size; y++){
                            gameController.StageData[i,y].type = gameController.ObjectData[i,j].type;
                        }
                    }
                    gameController.ObjectData[i,j].type = ObjID.None;
                }
            }
        }

        // Must run after the unrolling so it can compare old bricks with the new brick cells; kept
        // bricks vacate their cells so they are not generated twice.
        PrecludeObjects();


        // Debug.Break pauses the editor; setup itself continues after the call.
        if(!(isPlayerSet & isGoalSet)){
            Debug.Log("<color=red>There is no player or goal!</color>");
            Debug.Break();
        }

        // Remaining brick cells are split into random bricks, and each one goes into ObjectData at
        // its anchor and into AddObjectData. The ObjectData copy gets its coordinates from
        // SetObjectDataPos inside SetStageData.
        var brickData = GenerateBrickData(gameController.StageData);
        for(int i = 0; i < w; i++){
            for(int j = 0; j < h; j++){
                if(brickData[i,j].type == ObjID.Brick){
                    gameController.ObjectData[i,j] = brickData[i,j];
                    brickData[i,j].x = i;
                    brickData[i,j].y = j;
                    gameController.AddObjectData.Add(brickData[i,j]);
                }
            }
        }

        // Assigns the same array, not a copy, so PreObjectData follows later writes to ObjectData
        // until ObjectData is replaced by a new array.
        gameController.PreObjectData = gameController.ObjectData;
    
        // Rebuilds StageData from the final ObjectData, replacing the brick-only grid used above.
        SetStageData();

        // ゴールをbrickに
        for(int i = 0; i < gameController.StageSizeW; i++){
            for(int j = 0; j < gameController.StageSizeH; j++){
                int type = gameController.ObjectData[i,j].type;
                // The goal stays a Goal in ObjectData; the stone is only a queued copy carrying
                // the goal's id and coordinates.
                if(type == ObjID.Goal && !takeOver){
                    GameController.Obj tmp = gameController.ObjectData[i,j];
                    tmp.type = ObjID.BreakableStone;
                    gameController.AddObjectData.Add(tmp);
                }
                // Bricks were already queued in the brick pass, so skipping them here avoids a
                // second entry.
                if(type != ObjID.None && type != ObjID.Brick && type != ObjID.Player && type != ObjID.Goal && type != ObjID.Ban){
                    gameController.AddObjectData.Add(gameController.ObjectData[i,j]);
                }
            }
        }
    }

    /// <summary>
    /// Reconciles the previous objects in PreObjectData with the new brick cells in StageData. A
    /// previous brick survives only if every cell of its span is still Brick; it is then copied
    /// back into ObjectData and its span is cleared in StageData, so GenerateBrickData leaves it
    /// alone. Every other previous object, non-brick ones included, has its id queued in
    /// DeleteObjectID unless its type is None, Player or Goal.
    /// </summary>
    void PrecludeObjects(){
        for(int i = 0; i < gameController.StageSizeW; i++){
            for(int j = 0; j < gameController.StageSizeH; j++){
                // Example: a previous horizontal brick at (2,4) with size 2 survives only if
                // StageData (2,4) and (3,4) are both Brick.
                bool flag = gameController.PreObjectData[i,j].type == ObjID.Brick;
                if(flag){
                    if(gameController.PreObjectData[i,j].direction == 0){
                        for(int tmp = i; tmp < i + gameController.PreObjectData[i,j].size; tmp++){
                            if(gameController.StageData[tmp,j].type != ObjID.Brick){ //変形につかわれていたら、消す
                                flag = false;
                            }
                        }
                    } else {
                        for(int tmp = j; tmp < j + gameController.PreObjectData[i,j].size; tmp++){
                            if(gameController.StageData[i,tmp].type != ObjID.Brick){
                                flag = false;
                            }
                        }
                    }
                }
                
                if(!flag){
                    if(gameController.PreObjectData[i,j].type != ObjID.None && gameController.PreObjectData[i,j].type != ObjID.Player && gameController.PreObjectData[i,j].type != ObjID.Goal){
                        gameController.DeleteObjectID.Add(gameController.PreObjectData[i,j].id);
                    }
                } else {
                    gameController.ObjectData[i,j] = gameController.PreObjectData[i,j];
                    if(gameController.PreObjectData[i,j].direction == 0){
                        for(int tmp = i; tmp < i + gameController.PreObjectData[i,j].size; tmp++){
                            gameController.StageData[tmp,j].type = ObjID.None;
                        }
                    } else {
                        for(int tmp = j; tmp < j + gameController.PreObjectData[i,j].size; tmp++){
                            gameController.StageData[i,tmp].type = ObjID.None;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the title strip for the current TitlePlayerPosX: solid floor rows, a ceiling whose
    /// depth varies by column, randomly eroded side walls, the player, the gates and the flag. The
    /// old ObjectData becomes PreObjectData before a new array replaces it, so PrecludeObjects can
    /// keep old bricks that still fit.
    /// </summary>
    public void InitTitleStageData () {
        gameController.AddObjectData.Clear();
        gameController.DeleteObjectID.Clear();
        gameController.PreObjectData = gameController.ObjectData;

        gameController.StageData = new GameController.StageDataUnit[gameController.StageSizeW, gameController.StageSizeH];
        gameController.ObjectData = new GameController.Obj[gameController.StageSizeW, gameController.StageSizeH];

        for(int i = gameController.Padding; i < gameController.StageSizeW - gameController.Padding; i++){
            // The floor fills rows Padding through TitleFloorPosition+Padding-1, leaving the
            // player's row TitleFloorPosition+Padding free.
            for(int j = gameController.Padding; j < gameController.TitleFloorPosition + gameController.Padding; j++){
                gameController.StageData[i, j].type = ObjID.Brick;
            }
            int startPoint = gameController.StageSizeH - gameController.Padding - 1;
            // The ceiling is scale+3 cells deep from the top interior row, with scale cycling
            // 4,3,4,5 as TitlePlayerPosX+i goes 0,1,2,3 (depths 7,6,7,8). Keying it to the world
            // column lets it line up when the strip scrolls. A negative sum gives a negative
            // remainder in C#, so -1 yields scale 5.
            int scale = Mathf.Abs((gameController.TitlePlayerPosX+i)%4-1) + 3;
            for(int j = startPoint; j > startPoint - scale - 3; j--){
                gameController.StageData[i, j].type = ObjID.Brick;
            }
        }

        for(int i = 0; i < gameController.StageSizeH; i++){
            // Random.Range with ints excludes the max, so 1..5 mod 3 gives 1,2,0,1,2: a thickness
            // of 0 to 2 cells, with 1 and 2 twice as likely as 0. Each row is cleared that many
            // cells inward from the left padding, and separately from the right.
            int wallThickness = Random.Range(1,6) % 3;
            for(int j = gameController.Padding; j < wallThickness + gameController.Padding; j++){
                gameController.StageData[j, i].type = ObjID.None;
            }

            wallThickness = Random.Range(1,6) %3;
            for(int j = gameController.StageSizeW - 1 - gameController.Padding; j > gameController.StageSizeW - 1 - wallThickness - gameController.Padding; j--){
                gameController.StageData[j, i].type = ObjID.None;
            }
        }   

        gameController.GoalX = 0;
        gameController.GoalY = 0;
        // The player stands at column W/2-1 on the first row above the floor; SelectedStageIndex
        // stays -1 unless a gate ends up under the player.
        gameController.PlayerX = gameController.StageSizeW / 2 - 1;
        gameController.PlayerY = gameController.TitleFloorPosition + gameController.Padding;
        gameController.PlayerBottom = 0;
        gameController.SelectedStageIndex = -1;

        // PreObjectData is the grid from before this call, so only its bricks that fit the new
        // layout survive.
        PrecludeObjects();

        var brickData = GenerateBrickData(gameController.StageData);
        // ステージ生成
        for(int i = 0; i < gameController.StageSizeW; i++){
            for(int j = 0; j < gameController.StageSizeH; j++){
                if(brickData[i,j].type == ObjID.Brick){
                    gameController.ObjectData[i,j] = brickData[i,j];
                    brickData[i,j].x = i;
                    brickData[i,j].y = j;
                    gameController.AddObjectData.Add(brickData[i,j]);
                }
            }
        }

        // A gate placed at the same cell replaces this Player type, and the check at the end then
        // selects that gate's stage.
        gameController.ObjectData[gameController.PlayerX, gameController.PlayerY].type = ObjID.Player;

        // ゲートの生成;
        for(int i = 0; i < gameController.StageNum; i++){
            // Only gates inside the visible world window [TitlePlayerPosX, TitlePlayerPosX + W -
            // 2*Padding) are placed, at grid column worldPos + Padding - TitlePlayerPosX on the
            // player's row. Example: Padding 2, TitlePlayerPosX 10 and a gate at 13 give column 5.
            if(gameController.TitlePlayerPosX <= gameController.GameGatePos[i] && gameController.GameGatePos[i] < gameController.TitlePlayerPosX + gameController.StageSizeW - gameController.Padding*2){
                gameController.ObjectData[
                    gameController.GameGatePos[i] + gameController.Padding - gameController.TitlePlayerPosX, 
                    gameController.TitleFloorPosition + gameController.Padding
                ].type = ObjID.Gate;
                gameController.ObjectData[
                    gameController.GameGatePos[i] + gameController.Padding - gameController.TitlePlayerPosX, 
                    gameController.TitleFloorPosition + gameController.Padding
                ].gateID = i;
            }
        }
        // フラグの生成
        int flagPos;
        // The flag goes one column before the gate of the stage after ClearedStageIndex, or two
        // columns past the gate at ClearedStageIndex once ClearedStageIndex+1 reaches StageNum. It
        // is stored as a Stopper, which is a wall type.
        if(gameController.ClearedStageIndex + 1 < gameController.StageNum){
            flagPos = gameController.GameGatePos[gameController.ClearedStageIndex + 1] - 1;
        }else{
            // clear
            flagPos = gameController.GameGatePos[gameController.ClearedStageIndex] + 2;
        }
        if(gameController.TitlePlayerPosX <= flagPos && flagPos < gameController.TitlePlayerPosX + gameController.StageSizeW - gameController.Padding * 2){
            gameController.ObjectData[flagPos + gameController.Padding - gameController.TitlePlayerPosX, gameController.Padding + gameController.TitleFloorPosition].type = ObjID.Stopper;
        }

        // StageData is rebuilt after the gates and flag so they appear in it, and the loop below
        // then queues them in AddObjectData.
        SetStageData();

        for(int i = 0; i < gameController.StageSizeW; i++){
            for(int j = 0; j < gameController.StageSizeH; j++){
                int type = gameController.ObjectData[i,j].type;
                if(
                    type != ObjID.None && 
                    type != ObjID.Brick && 
                    type != ObjID.Player && 
                    type != ObjID.Goal
                ){
                    gameController.AddObjectData.Add(gameController.ObjectData[i,j]);
                }
            }
        }

        if(gameController.ObjectData[gameController.PlayerX, gameController.PlayerY].type == ObjID.Gate){
            gameController.SelectedStageIndex = gameController.ObjectData[gameController.PlayerX, gameController.PlayerY].gateID;
        }
    }
    /// <summary>
    /// Copies only type and id; isWall, gateId and switchDirection in the target keep whatever it
    /// held.
    /// </summary>
    void CopyArray(ref GameController.StageDataUnit[,] stageData, ref GameController.StageDataUnit[,] stageDataTmp){
        for(int i = 0;i < gameController.StageSizeW;i++){
            for(int j = 0;j < gameController.StageSizeH;j++){
                stageDataTmp[i,j].type = stageData[i,j].type;
                stageDataTmp[i,j].id = stageData[i,j].id;
            }
        }
    }

    /// <summary>
    /// Works on a copy, so the caller's grid is unchanged. The passes run from largest to smallest:
    /// size 3 tries each free cell with a 1-in-2 chance, size 2 tries every free cell, and size 1
    /// always fits, so every brick cell ends up in exactly one brick. Orientation is a coin flip
    /// per cell, and a size-2 or size-3 attempt fails if its span leaves the grid or meets a
    /// claimed cell.
    /// </summary>
    GameController.Obj[,] GenerateBrickData(GameController.StageDataUnit[,] stageData){
        int stageSizeW = gameController.StageSizeW;
        int stageSizeH = gameController.StageSizeH;
        GameController.StageDataUnit[,] stageDataTmp = new GameController.StageDataUnit[stageSizeW,stageSizeH];
        CopyArray(ref stageData, ref stageDataTmp);
        
        GameController.Obj[,] objData = new GameController.Obj[stageSizeW, stageSizeH];

        GenarateBrickData(3, stageSizeW, stageSizeH, ref objData, ref stageDataTmp, 2);
        GenarateBrickData(2, stageSizeW, stageSizeH, ref objData, ref stageDataTmp, 1);
        GenarateBrickData(1, stageSizeW, stageSizeH, ref objData, ref stageDataTmp, 1);

        return objData;
    }

    /// <summary>
    /// Claims a span only when all brickSize cells from the anchor are still Brick in stageDataTmp;
    /// the local flag turns true on any other cell. Claimed cells become None so later cells and
    /// passes skip them, and the brick is recorded at its anchor with direction 0 for +x or 1 for
    /// +y.
    /// </summary>
    void GenarateBrickData(int brickSize, int stageSizeW, int stageSizeH, ref GameController.Obj[,] objData, ref GameController.StageDataUnit[,] stageDataTmp, int p){
        for(int i = 0; i < stageSizeW; i++){
            for(int j = 0; j < stageSizeH; j++){
                if(stageDataTmp[i,j].type != ObjID.Brick) continue;

                if(Random.Range(0,2) == 0){ // 横
                    if(Random.Range(0,p) == 0){
                        // The bounds check comes first so the span test never indexes past the
                        // grid.
                        if(i + brickSize - 1 >= stageSizeW) continue;

                        bool canSet = false;
                        for(int x = i; x < Mathf.Min(i + brickSize, gameController.StageSizeW); x++){
                            if(stageDataTmp[x,j].type != ObjID.Brick){
                                canSet = true;
                            }
                        }

                        if(!canSet){
                            for(int x = i; x < Mathf.Min(i + brickSize, gameController.StageSizeW); x++){
                                stageDataTmp[x,j].type = ObjID.None;
                            }
                            objData[i,j].type = ObjID.Brick;
                            objData[i,j].size = brickSize;
                            objData[i,j].direction = 0;
                        }
                    }
                } else {
                    if(Random.Range(0,p) == 0){
                        if(j + brickSize - 1 >= stageSizeH) continue;

                        bool canSet = false;
                        for(int y = j; y < Mathf.Min(j + brickSize, gameController.StageSizeH); y++){
                            if(stageDataTmp[i,y].type != ObjID.Brick){
                                canSet = true;
                            }
                        }

                        if(!canSet){
                            for(int y = j; y < Mathf.Min(j + brickSize, gameController.StageSizeH); y++){
                                stageDataTmp[i,y].type = ObjID.None;
                            }
                            objData[i,j].type = ObjID.Brick;
                            objData[i,j].size = brickSize;
                            objData[i,j].direction = 1;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds StageData from ObjectData. Each cell is first reset to None and not a wall, while
    /// id and gateId are not reset. Non-wall objects mark only their anchor cell; wall objects fill
    /// size cells along their direction with type, id and isWall, and switchDirection is set on the
    /// anchor only. Goal and Player never enter StageData.
    /// </summary>
    public void SetStageData(){
        for(int i = 0;i < gameController.StageSizeW;i++){
            for(int j = 0;j < gameController.StageSizeH; j++){
                gameController.StageData[i,j].type = ObjID.None;
                gameController.StageData[i,j].isWall = false;
            }
        }

        for(int i = 0; i < gameController.StageSizeW; i++){
            for(int j = 0; j < gameController.StageSizeH; j++){
                GameController.Obj obj = gameController.ObjectData[i,j];
                if(
                    obj.type != ObjID.None && 
                    obj.type != ObjID.Goal && 
                    obj.type != ObjID.Player
                ){
                    // Every type of 90 or more copies its gateID into the cell's gateId.
                    if(obj.type >= 90){
                        gameController.StageData[i,j].gateId = obj.gateID;
                    }

                    if(IsWall[obj.type] == false){
                        gameController.StageData[i,j].type = obj.type;
                    } else { // object is wall
                        gameController.StageData[i,j].type = obj.type;
                        gameController.StageData[i,j].isWall = true;
                        gameController.StageData[i,j].switchDirection = obj.switchDirection;
                        if(obj.direction == 0){
                            // Example: a horizontal wall of size 3 at (4,6) fills (4,6) to (6,6);
                            // Mathf.Min cuts a span that would run past the grid edge.
                            for(int k = i; k < Mathf.Min(i + obj.size, gameController.StageSizeW); k++){
                                gameController.StageData[k,j].type = obj.type;
                                gameController.StageData[k,j].id = obj.id;
                                gameController.StageData[k,j].isWall = true;
                            }
                        } else {
                            for(int k = j; k < Mathf.Min(j + obj.size, gameController.StageSizeH); k++){
                                gameController.StageData[i,k].type = obj.type;
                                gameController.StageData[i,k].id = obj.id;
                                gameController.StageData[i,k].isWall = true;
                            }
                        }
                    }
                }
            }
        }

        // In game mode the outer frame is forced: rows 0 and H-1 become BanWall walls, columns 0
        // and W-1 become walls but keep their type, and rings 1 to 4 from the edge get type Ban,
        // overwriting any object type there but not isWall.
        if(gameController.IsGameMode){
            for(int i = 0; i < gameController.StageSizeW; i++){
                gameController.StageData[i,0].type = ObjID.BanWall;
                gameController.StageData[i,gameController.StageSizeH-1].type = ObjID.BanWall;

                gameController.StageData[i,0].isWall = true;
                gameController.StageData[i,gameController.StageSizeH-1].isWall = true;
            }
            for(int i = 0; i < gameController.StageSizeH; i++){
                gameController.StageData[0,i].isWall = true;
                gameController.StageData[gameController.StageSizeW-1,i].isWall = true;
            }
            // 4wall
            for(int i = 1; i <= 4; i++){
                for(int j = i; j < gameController.StageSizeW - i; j++){
                    gameController.StageData[j,i].type = ObjID.Ban;
                    gameController.StageData[j,gameController.StageSizeH - 1 - i].type = ObjID.Ban;
                }
                for(int j = i; j < gameController.StageSizeH - i; j++){
                    gameController.StageData[i,j].type = ObjID.Ban;
                    gameController.StageData[gameController.StageSizeW - 1 - i, j].type = ObjID.Ban;
                }
            }
        }
        

        // ObjectData is restamped with coordinates as the last step, so callers may move entries
        // before calling this.
        SetObjectDataPos();
    }

    void SetObjectDataPos(){
        for(int i = 0;i < gameController.StageSizeW;i++){
            for(int j = 0;j < gameController.StageSizeH; j++){
                gameController.ObjectData[i,j].x = i;
                gameController.ObjectData[i,j].y = j;
            }
        }
    }

    /// <summary>
    /// Scrolls the title strip one column: dir -1 moves the view left in the world, and any other
    /// value takes the rightward branch. The interior columns of ObjectData shift one step, the
    /// column entering the view is cleared and rebuilt as floor plus eroded wall in a scratch grid,
    /// bricks generated from that grid are overlaid, and gates and the flag are placed for the new
    /// offset.
    /// </summary>
    public void ScrollStage(int dir){
        // ゲートからの戻り対策にバックアップ
        gameController.PreObjectData = gameController.ObjectData;

        GameController.StageDataUnit[,] stageData = new GameController.StageDataUnit[gameController.StageSizeW,gameController.StageSizeH];

        // 座標の更新
        gameController.TitlePlayerPosX += dir;

        // Stageの更新

        if(dir == -1){
            for(int i = gameController.StageSizeW - 1 - gameController.Padding; i > gameController.Padding; i--){
                for(int j = 0; j < gameController.StageSizeH; j++){
                    // Walks from the right so each column is read before it is overwritten; column
                    // Padding is then emptied for new content.
                    gameController.ObjectData[i,j] = gameController.ObjectData[i-1,j];
                }
            }
            for(int i = 0; i < gameController.StageSizeH; i++){
                gameController.ObjectData[gameController.Padding,i].type = ObjID.None;
            }
            // For the two columns nearest the entering edge, floor and ceiling cells that are
            // empty in the current StageData are marked Brick one column inward in the scratch
            // grid. The ceiling depth uses TitlePlayerPosX+i+1, the target column's world index,
            // matching InitTitleStageData.
            for(int i = gameController.Padding; i < 2 + gameController.Padding; i++){
                for(int j = gameController.Padding; j < gameController.TitleFloorPosition + gameController.Padding; j++){
                    if(gameController.StageData[i,j].type == ObjID.None){
                        stageData[i+1,j].type = ObjID.Brick;
                    }
                }
                int startPoint = gameController.StageSizeH - gameController.Padding - 1;
                int scale = Mathf.Abs((gameController.TitlePlayerPosX+i+1)%4-1) + 3;
                for(int j = startPoint; j > startPoint - scale - 3; j--){
                    if(gameController.StageData[i,j].type == ObjID.None){
                        stageData[i+1,j].type = ObjID.Brick;
                    }
                }
            }
            // Entering column: floor rows become Brick, then 0 to 2 cells from the left padding
            // are cleared in each interior row, as in InitTitleStageData.
            for(int i = gameController.Padding; i < gameController.StageSizeH - gameController.Padding; i++){
                if(i < gameController.TitleFloorPosition + gameController.Padding){
                    stageData[gameController.Padding, i].type = ObjID.Brick;
                }

                int widthThickness = Random.Range(1,6) % 3;
                for(int j = gameController.Padding; j < widthThickness + gameController.Padding; j++){
                    stageData[j, i].type = ObjID.None;
                }
            }   
        } else {
            // Mirror of the left case: columns shift left, the rightmost interior column is
            // cleared and refilled, and bricks are marked one column inward at i-1.
            for(int i = gameController.Padding; i < gameController.StageSizeW - 1 - gameController.Padding; i++){
                for(int j = 0; j < gameController.StageSizeH; j++){
                    gameController.ObjectData[i,j] = gameController.ObjectData[i+1,j];
                }
            }
            for(int i = gameController.Padding; i < gameController.StageSizeH - gameController.Padding; i++){
                gameController.ObjectData[gameController.StageSizeW - 1 - gameController.Padding,i].type = ObjID.None;
            }

            for(int i = gameController.StageSizeW - 1 - gameController.Padding; i > gameController.StageSizeW - 1 - gameController.Padding - 2; i--){
                for(int j = gameController.Padding; j < gameController.TitleFloorPosition + gameController.Padding; j++){
                    if(gameController.StageData[i,j].type == ObjID.None){
                        stageData[i-1,j].type = ObjID.Brick;
                    }
                }

                int startPoint = gameController.StageSizeH - gameController.Padding - 1;
                int scale = Mathf.Abs((gameController.TitlePlayerPosX+i-1)%4-1) + 3;
                for(int j = startPoint; j > startPoint - scale - 3; j--){
                    if(gameController.StageData[i,j].type == ObjID.None){
                        stageData[i-1,j].type = ObjID.Brick;
                    }
                }
            }
            for(int i = gameController.Padding; i < gameController.StageSizeH - gameController.Padding; i++){
                if(i < gameController.TitleFloorPosition + gameController.Padding){
                    stageData[gameController.StageSizeW - 1 - gameController.Padding, i].type = ObjID.Brick;
                }

                int widthThickness = Random.Range(1,6) % 3;
                for(int j = gameController.StageSizeW - 1 - gameController.Padding; j > gameController.StageSizeW - 1 - gameController.Padding - widthThickness; j--){
                    stageData[j, i].type = ObjID.None;
                }
            }   
        }
        
        // Only brick anchors from the scratch grid are copied over, so shifted objects elsewhere
        // stay in place.
        var brickData = GenerateBrickData(stageData);
        // ステージ生成
        for(int i = 0; i < gameController.StageSizeW; i++){
            for(int j = 0; j < gameController.StageSizeH; j++){
                if(brickData[i,j].type != ObjID.None){
                    gameController.ObjectData[i,j] = brickData[i,j];
                }
            }
        }
        // ゲートの生成
        for(int i = 0; i < gameController.StageNum; i++){
            if(gameController.TitlePlayerPosX <= gameController.GameGatePos[i] && gameController.GameGatePos[i] < gameController.TitlePlayerPosX + gameController.StageSizeW - gameController.Padding * 2){
                gameController.ObjectData[
                    gameController.GameGatePos[i] + gameController.Padding - gameController.TitlePlayerPosX, 
                    gameController.TitleFloorPosition + gameController.Padding
                ].type = ObjID.Gate;
                gameController.ObjectData[
                    gameController.GameGatePos[i] + gameController.Padding - gameController.TitlePlayerPosX, 
                    gameController.TitleFloorPosition + gameController.Padding
                ].gateID = i;
            }
        }
        // フラグの生成
        int flagPos;
        if(gameController.ClearedStageIndex + 1 < gameController.StageNum){
            flagPos = gameController.GameGatePos[gameController.ClearedStageIndex + 1] - 1;
        }else{
            // clear
            flagPos = gameController.GameGatePos[gameController.ClearedStageIndex] + 2;
        }
        if(gameController.TitlePlayerPosX <= flagPos && flagPos < gameController.TitlePlayerPosX + gameController.StageSizeW - gameController.Padding * 2){
            gameController.ObjectData[flagPos + gameController.Padding - gameController.TitlePlayerPosX, gameController.Padding + gameController.TitleFloorPosition].type = ObjID.Stopper;
        }

        // 位置の修正
        gameController.PlayerX -= dir;

        // 変換
        SetStageData();

        // Runs after StageData is rebuilt; SelectedStageIndex is only set here when the player
        // lands on a gate.
        gameController.GenerateStage(false);
        if(gameController.ObjectData[gameController.PlayerX, gameController.PlayerY].type == ObjID.Gate){
            gameController.SelectedStageIndex = gameController.ObjectData[gameController.PlayerX, gameController.PlayerY].gateID;
        }
    }

    /// <summary>
    /// Removes null entries from AllObjects and rewrites ObjectData ids from old list positions to
    /// new ones. Precondition: ids in ObjectData index AllObjects as it was before the call.
    /// </summary>
    public void CompressObjectID(){
        // reset id
        int[] idShiftVal = new int[gameController.AllObjects.Count];
        int counter = 0;
        // Example: [A, null, B] maps 0 to 0 and 2 to 1 and leaves [A, B]. i advances only past
        // kept entries because Remove shifts the rest down; it finds this null first, since all
        // earlier entries are non-null.
        for(int i = 0; i < gameController.AllObjects.Count;){
            if(gameController.AllObjects[i] == null){
                gameController.AllObjects.Remove(gameController.AllObjects[i]);
            } else {
                // counter advances for removed entries too, so it is the original index, and the
                // map takes it to the new index.
                idShiftVal[counter] = i;
                i++;
            }
            counter++;
        }
        // Only interior cells are remapped, and empty cells get id 0; SetStageData then pushes the
        // new ids into StageData.
        for(int i = gameController.Padding; i < gameController.StageSizeW - gameController.Padding; i++){
            for(int j = gameController.Padding; j < gameController.StageSizeH - gameController.Padding; j ++){
                if(gameController.ObjectData[i,j].type == ObjID.None){
                    gameController.ObjectData[i,j].id = 0;
                } else {
                    gameController.ObjectData[i,j].id = idShiftVal[gameController.ObjectData[i,j].id];
                }
            }
        }

        SetStageData();
    }

    /// <summary>
    /// Turns the grid by 180 degrees in ObjectData and StageData and returns whether the player,
    /// whose position is not changed, still has a free cell and footing. The rotation is committed
    /// whatever the result.
    /// </summary>
    public bool RotateStage(){
        GameController.Obj[,] tmpObj = new GameController.Obj[gameController.StageSizeW,gameController.StageSizeH];
        
        // set copiedObj(rotated)
        for(int j = 0; j < gameController.StageSizeW; j++){
            for(int k = 0; k < gameController.StageSizeH; k++){
                // Each cell (j,k) takes the object from the point-mirrored cell, and switches have
                // their direction turned two quarter steps.
                int copyX = gameController.StageSizeW - j - 1;
                int copyY = gameController.StageSizeH - k - 1;
                tmpObj[j,k] = gameController.ObjectData[copyX, copyY];
                tmpObj[j,k].x = j;
                tmpObj[j,k].y = k;

                
                if(ObjID.isSwitch(tmpObj[j,k].type)){
                    tmpObj[j,k].switchDirection = Direction.RotateClockwise(tmpObj[j,k].switchDirection, 2);
                }
            }
        }

        // set to objectData
        GameController.Obj[,] copiedObj = tmpObj;
        for(int i = 0; i < gameController.StageSizeW; i++){
            for(int j = 0; j < gameController.StageSizeH; j++){
                // After mirroring, a multi-cell object's anchor sits at the far end of its span,
                // so it moves size-1 cells back. Example: with W 10, a horizontal size-3 brick at
                // x 2 covers 2..4; mirrored it covers 5..7 with its anchor at 7, and it moves to
                // 5. The scan runs toward higher indices, so a moved object is never visited
                // again.
                if(tmpObj[i,j].size >= 2 && tmpObj[i,j].type != ObjID.None){
                    if(tmpObj[i,j].direction == 0){
                        int size = tmpObj[i,j].size;
                        copiedObj[i - (size - 1),j] = tmpObj[i,j];
                        copiedObj[i,j].type = ObjID.None;
                    } else {
                        int size = tmpObj[i,j].size;
                        copiedObj[i, j - (size - 1)] = tmpObj[i,j];
                        copiedObj[i,j].type = ObjID.None;
                    }
                }
            }
        }
        
        // オブジェクトの位置を更新
        for(int i = 0;i < gameController.StageSizeW ;i++){
            for(int j = 0;j < gameController.StageSizeH; j++){
                copiedObj[i,j].x = i;
                copiedObj[i,j].y = j;
            }
        }
        // The goal is mirrored the same way as the cells; the player is not moved.
        gameController.GoalX = gameController.StageSizeW - 1 - gameController.GoalX;
        gameController.GoalY = gameController.StageSizeH - 1 - gameController.GoalY;
        
        // figure out obsticle
        gameController.ObjectData = copiedObj;
        // Uses GameController's SetStageData, then tests the rotated StageData.
        gameController.SetStageData();

        bool canRotate = true;
        // playerに被っていないか
        if(gameController.StageData[gameController.PlayerX, gameController.PlayerY].type != ObjID.None && gameController.StageData[gameController.PlayerX, gameController.PlayerY].type != ObjID.Goal){
            canRotate = false;
        }
        if(canRotate){
            // 足場があるか
            switch (gameController.PlayerBottom)
            {
                case 0:
                    canRotate = IsWall[gameController.StageData[gameController.PlayerX, gameController.PlayerY - 1].type];
                    break;
                case 1:
                    canRotate = IsWall[gameController.StageData[gameController.PlayerX + 1, gameController.PlayerY].type];
                    break;
                case 2:
                    canRotate = IsWall[gameController.StageData[gameController.PlayerX, gameController.PlayerY + 1].type];
                    break;
                case 3:
                    canRotate = IsWall[gameController.StageData[gameController.PlayerX - 1, gameController.PlayerY].type];
                    break;
            }
        }
        return canRotate; // true: canRotate 
    }

    /// <summary>
    /// Clears the type of the first non-empty entry with this id, scanning columns then rows, and
    /// stops there; StageData is not rebuilt here, and an id that is not found changes nothing.
    /// </summary>
    public void DeleteObject(int id){
        for(int i = 0;i<gameController.StageSizeW;i++){
            for(int j = 0; j < gameController.StageSizeH; j++){
                if(gameController.ObjectData[i,j].id == id && gameController.ObjectData[i,j].type != ObjID.None){
                    gameController.ObjectData[i,j].type = ObjID.None;
                    return;
                }
            }
        }
    }
}
