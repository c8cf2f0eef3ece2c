/*
 * Maps the battlefield onto LineCount rows by PointCount columns of cells, each recording the
 * player pair standing there, the enemies stacked there (up to enemyGroupMax) and the pairs
 * heading there, with one marker object per cell that can be colored by occupancy. Init must run
 * first: it fills a fixed table of corner points, allocates the cell array and lets CreateMesh
 * build every cell. The Set and Delete methods let a cell hold either a pair or enemies. When a
 * pair claims a cell, pairs moving toward it are rerouted through ReSerche, SerchePosition and a
 * move message. Initialize publishes the static Instance and OnDestroy clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Battle;
using Battle.BattleMain;

public class BattleGridManager : MonoBehaviour
{
	#region const
    /// <summary>
    /// Blend setups that SetBlendMode applies to a material.
    /// </summary>
    public enum Mode
    {
        Opaque,
        Cutout,
        Fade,
        Transparent
    }

    public enum POSITION_OBJ_TYPE
    {
        NONE            = 0,
        PAIR            , 
        ENEMY           , 
    }

    public enum POSITON_STATE
    {
        NONE            = 0,
        EXIST           , 
        MOVE_TARGET     , 
    }

    /// <summary>
    /// Walk directions for the line queries: UP adds 1 to the row, DOWN subtracts 1 from the row,
    /// LEFT subtracts 1 from the column and RIGHT adds 1 to the column.
    /// </summary>
    public enum CHECK_LINE
    {
        NONE            = 0, 
        UP              , 
        DOWN            , 
        LEFT            , 
        RIGHT           ,
    }
	#endregion

	#region フィールド
    /// <summary>
    /// 敵出現X座標
    /// </summary>
    public int EnemyStartPosX;
    /// <summary>
    /// y行数
    /// </summary>
    public int LineCount            = 3;
    /// <summary>
    /// 左余裕数
    /// </summary>
    public int LeftBuf              = 3;
    /// <summary>
    /// 右余裕数
    /// </summary>
    public int RightBuf             = 3;
    /// <summary>
    /// x行方向の点の数
    /// </summary>
    public int PointCount           = 13;
    /// <summary>
    /// 敵の抽象スタック数
    /// </summary>
    private int enemyGroupMax       =  3;
    /// <summary>
    /// Vertical distance between corner rows in world units; every corner in row i sits lineH * i
    /// above leftUp.
    /// </summary>
    private float lineH             = 1.44f;
    /// <summary>
    /// Horizontal distance between neighbouring corners in one row.
    /// </summary>
    private float lineW             = 2.4f;
    /// <summary>
    /// Extra rightward shift per row, so row i is moved lineBufW * i to the right and the cells
    /// form a slanted grid.
    /// </summary>
    private float lineBufW          = 0.38f;
    /// <summary>グリッド配列</summary>
    private PositionSet[][]         positions;
    /// <summary>
    /// Fixed corner table of 4 rows by 14 columns, filled by Init. The cell at row i, column j
    /// spans corners [i, j] and [i + 1, j + 1], so LineCount can be at most 3 and PointCount at
    /// most 13 without indexing past the table.
    /// </summary>
    private Vector2[,] position;
    private int lastColorSetLine    = -1;
    private int lastPoint           = -1;
	#endregion

	#region プロパティ
    public float LineW
    {
        get{ return lineW; }
    }
    public float LineH
    {
        get{ return lineH; }
    }
    public static BattleGridManager Instance { get; private set; }
    #endregion

	#region 仮想メソッド
    /// <summary>
    /// 表示初期化
    /// </summary>
    /// <description>
    /// メッシュ初期化
    /// 仮想線登録
    /// </description>
    public void Init()
    {
        // Corner [i, j] lies at leftUp + (lineW * (j - 3) + lineBufW * i, lineH * i). For example,
        // corner [1, 3] is (-9.56 + 0.38, -2.06 + 1.44) = (-9.18, -0.62).
        Vector2 leftUp = new Vector2(-9.56f, -2.06f);

        position = new [,] {
			{
                leftUp + new Vector2(lineW * -3, 0), leftUp + new Vector2(lineW * -2, 0), leftUp + new Vector2(lineW * -1, 0), leftUp, 
				leftUp + new Vector2(lineW * 1, 0), leftUp + new Vector2(lineW * 2, 0), 
				leftUp + new Vector2(lineW * 3, 0), leftUp + new Vector2(lineW * 4, 0), 
				leftUp + new Vector2(lineW * 5, 0), leftUp + new Vector2(lineW * 6, 0), 
				leftUp + new Vector2(lineW * 7, 0), leftUp + new Vector2(lineW * 8, 0),
				leftUp + new Vector2(lineW * 9, 0), leftUp + new Vector2(lineW * 10, 0),
			},
			{
                leftUp + new Vector2(lineW * -3 + lineBufW * 1, lineH * 1), leftUp + new Vector2(lineW * -2 + lineBufW * 1, lineH * 1), leftUp + new Vector2(lineW * -1 + lineBufW * 1, lineH * 1), leftUp + new Vector2(lineW * 0 + lineBufW * 1, lineH * 1), 
				leftUp + new Vector2(lineW * 1  + lineBufW * 1, lineH * 1), leftUp + new Vector2(lineW * 2  + lineBufW * 1, lineH * 1),
				leftUp + new Vector2(lineW * 3  + lineBufW * 1, lineH * 1), leftUp + new Vector2(lineW * 4  + lineBufW * 1, lineH * 1), 
				leftUp + new Vector2(lineW * 5  + lineBufW * 1, lineH * 1), leftUp + new Vector2(lineW * 6  + lineBufW * 1, lineH * 1), 
				leftUp + new Vector2(lineW * 7  + lineBufW * 1, lineH * 1), leftUp + new Vector2(lineW * 8  + lineBufW * 1, lineH * 1), 
				leftUp + new Vector2(lineW * 9  + lineBufW * 1, lineH * 1), leftUp + new Vector2(lineW * 10 + lineBufW * 1, lineH * 1),
			},
            {
                leftUp + new Vector2(lineW * -3 + lineBufW * 2, lineH * 2), leftUp + new Vector2(lineW * -2 + lineBufW * 2, lineH * 2), leftUp + new Vector2(lineW * -1 + lineBufW * 2, lineH * 2), leftUp + new Vector2(lineW * 0 + lineBufW * 2, lineH * 2), 
                leftUp + new Vector2(lineW * 1  + lineBufW * 2, lineH * 2), leftUp + new Vector2(lineW * 2  + lineBufW * 2, lineH * 2),
                leftUp + new Vector2(lineW * 3  + lineBufW * 2, lineH * 2), leftUp + new Vector2(lineW * 4  + lineBufW * 2, lineH * 2), 
                leftUp + new Vector2(lineW * 5  + lineBufW * 2, lineH * 2), leftUp + new Vector2(lineW * 6  + lineBufW * 2, lineH * 2), 
                leftUp + new Vector2(lineW * 7  + lineBufW * 2, lineH * 2), leftUp + new Vector2(lineW * 8  + lineBufW * 2, lineH * 2), 
                leftUp + new Vector2(lineW * 9  + lineBufW * 2, lineH * 2), leftUp + new Vector2(lineW * 10 + lineBufW * 2, lineH * 2),
            },
            {
                leftUp + new Vector2(lineW * -3 + lineBufW * 3, lineH * 3), leftUp + new Vector2(lineW * -2 + lineBufW * 3, lineH * 3), leftUp + new Vector2(lineW * -1 + lineBufW * 3, lineH * 3), leftUp + new Vector2(lineW * 0 + lineBufW * 3, lineH * 3), 
                leftUp + new Vector2(lineW * 1  + lineBufW * 3, lineH * 3), leftUp + new Vector2(lineW * 2  + lineBufW * 3, lineH * 3),
                leftUp + new Vector2(lineW * 3  + lineBufW * 3, lineH * 3), leftUp + new Vector2(lineW * 4  + lineBufW * 3, lineH * 3), 
                leftUp + new Vector2(lineW * 5  + lineBufW * 3, lineH * 3), leftUp + new Vector2(lineW * 6  + lineBufW * 3, lineH * 3), 
                leftUp + new Vector2(lineW * 7  + lineBufW * 3, lineH * 3), leftUp + new Vector2(lineW * 8  + lineBufW * 3, lineH * 3), 
                leftUp + new Vector2(lineW * 9  + lineBufW * 3, lineH * 3), leftUp + new Vector2(lineW * 10 + lineBufW * 3, lineH * 3),
            }
        };

        // Cells stay null until CreateMesh fills them, so the allocation must come before it and
        // every cell query needs Init to have finished.
        positions = new PositionSet[LineCount][];
        for (int i = 0; i < LineCount; i++){ positions[i] = new PositionSet[PointCount]; }

        CreateMesh();
    }
	/// <summary>
	/// Inits this instance.
	/// </summary>
	public void Initialize()
	{
		// Only publishes the static Instance; the grid itself is built by Init, so callers
		// reaching the grid through Instance need both to have run.
		Instance 				= this;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
    }
    
    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
    }
    #endregion

	#region 非仮想メソッド
    /// <summary>
    /// 敵存在グループ数の取得
    /// </summary>
    /// <param name="x">ｘ座標</param>
    /// <param name="y">Y座標</param>
    public int GetEnemyCount(int x, int y)
    {
        // Negative coordinates give -1. Indices past the grid end are caught, logged and reported
        // as 0 groups.
        if(x < 0 || y < 0){ return -1; }
        int count = 0;
        try{ count = positions[y][x].ExistEnemyId.Count; }
        catch(Exception){ Debug.Log("x="+x+" y="+y); }

        return count;
    }
    /// <summary>
    /// 敵存在グループIndexの取得
    /// </summary>
    /// <param name="x">ｘ座標</param>
    /// <param name="y">Y座標</param>
    public int GetStackIndex(int objId, int x, int y)
    {
        // IndexOf gives -1 when the id is not stacked here. An out-of-range cell also ends as -1,
        // because the exception is swallowed.
        int index = -1;
        try{ index = positions[y][x].ExistEnemyId.IndexOf(objId); }
        catch (Exception) { }
        return index;
    }
    /// <summary>
    /// 敵存在グループIdの取得
    /// </summary>
    /// <param name="x">ｘ座標</param>
    /// <param name="y">Y座標</param>
    public int GetEnemyPositionStackIndex(int index, int x, int y)
    {
        int objId = -1;
        // Reverse of GetStackIndex: returns the id at a stack slot. There is no range check, so a
        // bad slot or cell throws.
        objId = positions[y][x].ExistEnemyId[index];
        return objId;
    }

    public bool CheckPositionEnemyExist(int x, int y)
    {
        // With enemyGroupMax 3, a cell holding 0 to 2 enemies returns true and one holding 3
        // returns false. The cell index is not range-checked.
        if (positions[y][x].ExistEnemyId.Count >= enemyGroupMax)
        {
            //  敵数＋移動数が敵グループ数を超えている場合は除外
            return false;
        }
        return true;
    }
    /// <summary>
    /// 敵存在抽出数登録
    /// </summary>
    /// <returns><c>false</c>, if position set enemy exist was set, <c>true</c> otherwise.</returns>
    /// <description>
    /// 敵存在抽出数登録
    /// </description> 
    public int SetPositionSetEnemyExist(int objId, int x, int y)
    {
        // Return codes: -3 for a cell outside the grid, the pair's id when a pair stands there, -2
        // when the stack already holds enemyGroupMax enemies, and -1 both when the enemy was
        // already stacked here and when it is newly added. For example, a cell with two enemies
        // accepts a third (-1) and then refuses a fourth (-2).
        PositionSet target = GetPositionSet(x, y);
        if (target == null) { UnityEngine.Debug.LogWarning("SetEnemyExist Error: eid=" + objId + " x=" + x + " y=" + y); return -3; }

        //  存在プレイヤー有
        if (target.ExistPairId >= 0) { return target.ExistPairId; }
        //  自機が存在
        if (target.IsEnemy == true && target.ExistEnemyId.Contains(objId) == true) { return -1; }
        // The full check runs before the old entry is removed, so a refused enemy keeps its
        // previous cell. On acceptance, DeleteEnemyPos drops it from every other cell, so it is
        // stacked in one place only.
        if (target.ExistEnemyId.Count >= enemyGroupMax){return -2; }

        //  古い座標登録リスト削除
        DeleteEnemyPos(objId);

        //  登録
        positions[y][x].ExistEnemyId.Add(objId);
        // IsEnemy must be set together with the add, because DeleteEnemyPos, SerchePosition,
        // SetPositionSetPairExist and GridTileColorChange test the flag rather than the list.
        positions[y][x].IsEnemy = true;
        positions[y][x].ExistPairId = -1;       //  置き換え

        return -1;
    }

    /// <summary>
    /// 自機存在座標登録処理
    /// </summary>
    /// <returns><c>false</c>, if position set pair exist was set, <c>true</c> otherwise.</returns>
    /// <description>
    /// 自機存在座標登録処理
    /// </description> 
    public int SetPositionSetPairExist(int objId, int x, int y)
    {
        //  posId
        PositionSet target = GetPositionSet(x, y);

        //  自機存在
        if (target.ExistPairId == objId) { return -1; }
        //  存在プレイヤー有
        if (target.ExistPairId >= 0) { return -2; }
        //  敵存在
        if (target.IsEnemy == true) { return target.ExistEnemyId.First();}

        //  移動抽象削除
        if (positions[y][x].MoveTargetPairId.Contains(objId) == true) { positions[y][x].MoveTargetPairId.Remove(objId); }

        //  古い座標登録リスト削除
        RemoveCheckPositionPos(objId);

        //  登録
        positions[y][x].ExistPairId = objId;
        // Reaching this point means the cell had no pair and no enemy. Earlier exits return -1 if
        // this pair already stands here, -2 if another pair does, or the first stacked enemy's id.
        // Clearing the list keeps it in step with IsEnemy.
        positions[y][x].ExistEnemyId.Clear();
        positions[y][x].IsEnemy = false;

        //  移動しているPairがいた場合そのPairを新規検索に変更
        List<int> objectId = target.MoveTargetPairId.ToList();
        // Iterates a copy because ReSerche calls SetMoveTarget, whose DeletePairPos removes each
        // rerouted pair from this cell's MoveTargetPairId; walking the live list would fail with a
        // modified-collection error. The new pair is registered first, so SerchePosition skips
        // this cell.
        foreach (int oid in objectId) { ReSerche(oid, x, y); }
        // Pairs that ReSerche could not reroute are also dropped from the targets here, such as
        // ids missing from PlayerManager or pairs for which no free cell was found.
        target.MoveTargetPairId.Clear();  //  全クリアー

        return -1;
    }

    /// <summary>
    /// 自機グリッドの削除
    /// </summary>
    public void RemoveCheckPositionPos(int objId)
    {
        // Recurses until no cell holds objId, so every cell listing this pair is cleared. Each
        // call clears one cell, which ends the recursion.
        PositionSet result = GetPairPositionSet(objId);
        if (result != null)
        {
            positions[result.PosY][result.PosX].ExistPairId = -1;
            RemoveCheckPositionPos(objId);
        }
    }

    /// <summary>
    /// 再検索
    /// </summary>
    public void ReSerche(int pairId, int x, int y)
    {
        // Pairs unknown to PlayerManager are only logged and get no new target.
        if (PlayerManager.Instance.Pairs.ContainsKey(pairId) == false){
            UnityEngine.Debug.LogWarning("ReSerche No Set PairId:" + pairId);
            return;
        }
        PlayerPair pair = PlayerManager.Instance.Pairs[pairId];
        // Searches from the claimed cell (x, y), so the pair is sent to the free cell nearest the
        // one it lost.
        PositionSet result = SerchePosition(x, y);
        if (result != null)
        {
            // Reserving the target first also clears the pair's old targets and standing cell
            // through DeletePairPos, before the move message goes out.
            SetMoveTarget(pairId, result.PosX, result.PosY);
            ExtraMessage msg = new ExtraMessage();
            msg.targetGameX = result.PosX;
            msg.targetGameY = result.PosY;
            UnityEngine.Debug.LogWarning("Reserche target x=" + result.PosX + " y=" + result.PosY);
            // Carries the chosen column and row to the pair in targetGameX and targetGameY.
            MessageDispatcher.SendMessage(null, pair, TelegramType.PlayerPairCommandMove, msg, 0.0f);
        }
        else
        {
            UnityEngine.Debug.LogWarning("Reserche null:pairId=" + pairId + " x=" + x + " y=" + y);
        }
    }

    /// <summary>
    /// 移動先を登録
    /// </summary>
    /// <returns><c>false</c>, if move target was set, <c>true</c> otherwise.</returns>
    /// <description>
    /// 移動先を登録
    /// </description> 
    public bool SetMoveTarget(int objId, int x, int y)
    {
        // Returns true only when objId is newly added. A cell with a standing pair, or one this
        // pair already targets, gives false and changes nothing. Several pairs may target the same
        // cell at once.
        PositionSet target = GetPositionSet(x, y);

        //  存在プレイヤー有
        if (target.ExistPairId >= 0)
        {
            return false;
        }
        //  未登録なら登録
        if (!target.MoveTargetPairId.Contains(objId))
        {
            // Before adding, DeletePairPos removes this pair from all move targets and from the
            // cell it stands on, so choosing a target also vacates its current cell.
            DeletePairPos(objId);

            target.MoveTargetPairId.Add(objId);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 敵グリッドの削除
    /// </summary>
    public void DeleteEnemyPos(int enemyId)
    {
        // Scans every cell because an enemy's cell is not stored elsewhere. IsEnemy is cleared
        // only when the last enemy leaves; for example, removing one of two enemies leaves the
        // flag set.
        for (int yCount = 0; yCount < LineCount; yCount++)
        {
            for (int xCount = 0; xCount < PointCount; xCount++)
            {
                if (positions[yCount][xCount].IsEnemy && positions[yCount][xCount].ExistEnemyId.Contains(enemyId))
                {
                    positions[yCount][xCount].ExistEnemyId.Remove(enemyId);

                    if (positions[yCount][xCount].ExistEnemyId.Count <= 0)
                    {
                        positions[yCount][xCount].IsEnemy = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 自機存在グリッドの削除
    /// </summary>
    public void DeletePairPos(int oid)
    {
        // The first pass drops oid from every cell's move-target list.
        for (int yCount = 0; yCount < LineCount; yCount++)
        {
            for (int xCount = 0; xCount < PointCount; xCount++)
            {
                if (positions[yCount][xCount].MoveTargetPairId.Contains(oid))
                {
                    positions[yCount][xCount].MoveTargetPairId.Remove(oid);
                }
            }
        }
        // The second pass clears standing cells. break leaves only the column loop of the current
        // row, so at most one cell per row is cleared.
        for (int yCount = 0; yCount < LineCount; yCount++)
        {
            for (int xCount = 0; xCount < PointCount; xCount++)
            {
                if (positions[yCount][xCount].ExistPairId == oid)
                {
                    positions[yCount][xCount].ExistPairId = -1;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 指定場所の座標を取得
    /// </summary>
    /// <returns>The position.</returns>
    /// <param name="x">x.</param>
    /// <param name="y">y.</param>
    public Vector2 GetPosition(int x, int y)
    {
        // Out-of-range indices are clamped to the nearest edge with a warning. For example, x 15
        // and y -1 become x 12 and y 0 with the default 13 columns, so the caller always gets a
        // cell position.
        if (y < 0)
        {
            Debug.LogWarning("No Pos: y=" + y);
            y = 0;
        }
        if (x < 0)
        {
            Debug.LogWarning("No Pos: x=" + x);
            x = 0;
        }
        if (y >= LineCount)
        {
            Debug.LogWarning("Over Pos: y=" + y);
            y = (LineCount - 1);
        }
        if (x >= PointCount)
        {
            Debug.LogWarning("Over Pos: x=" + x);
            x = PointCount - 1;
        }

        // Returns the world position of the cell's marker object, with its z dropped by the
        // Vector2 conversion.
        return positions[y][x].PosObj.transform.position;
    }

    /// <summary>
    /// 指定場所の座標を取得
    /// </summary>
    /// <returns>The position.</returns>
    /// <param name="x">x.</param>
    /// <param name="y">y.</param>
    public PositionSet GetPositionSet(int x, int y)
    {
        // Unlike GetPosition, this does not clamp: any index outside the grid logs a warning and
        // returns null, which SetPositionSetEnemyExist turns into -3.
        if (x < 0 || y < 0 || x >= PointCount || y >= LineCount)
        {
            Debug.LogWarning("GetPositionSet Over:x" + x + ",y" + y);
            return null;
        }

        return positions[y][x];
    }

    /// <summary>
    /// メッシュを作成を作成
    /// </summary>
    private void CreateMesh()
    {
        // Loads the marker prefab once and places one copy per cell.
        GameObject posTag = (GameObject)ResourceController.ResourcesLoad("Prefabs/Battle/BattleMain/GridPos");

        for (int i = 0; i < LineCount; i++)
        {
            for (int j = 0; j < PointCount; j++)
            {
                Vector2 tmp = position[i, j];
                Vector2 tmpX = position[i+1, j];       //  X
                Vector2 tmpY = position[i, j+1];       //  Y
                Vector2 tmpXY = position[i + 1, j + 1];

                // Centre of the cell's diagonal from corner [i, j] to [i + 1, j + 1]. For the cell
                // at row 0, column 3, the corners (-9.56, -2.06) and (-6.78, -0.62) give (-8.17,
                // -1.34).
                Vector2 widthHalf = new Vector2((tmpXY.x - tmp.x) / 2 + tmp.x, (tmpXY.y - tmp.y) / 2 + tmp.y);

                // Placed at z -20 with the prefab's rotation and parented to this manager.
                GameObject newObj = (GameObject)Instantiate(posTag, new Vector3(widthHalf.x, widthHalf.y , -20f), posTag.transform.rotation);
                newObj.transform.SetParent(this.transform);

                newObj.name = "pos_" + i + "_" + j;

                Renderer rend = newObj.GetComponent<Renderer>();

                newObj.layer = LayerMask.NameToLayer("Grid");
                //  未登録しか通さない
                if(positions[i][j] == null)
                {
                    // Cells are created with (column, row), matching PosX and PosY. An existing
                    // cell keeps its occupancy and only gets a new marker.
                    positions[i][j] = new PositionSet(j, i);
                }
                positions[i][j].PosObj = newObj;
                // The prefab must carry a GridPosController, because the color methods call
                // SetType on PosCtr for every cell.
                positions[i][j].PosCtr = newObj.GetComponent<BattleMain.GridPosController>();

                // Every marker starts with the NONE look.
                positions[i][j].PosCtr.SetType(BattleMain.GridPosController.GridViewType.NONE);
            }
        }
    }

    /// <summary>
    /// PairIDからポジション情報を得る
    /// </summary>
    public PositionSet GetPairPositionSet(int pairId)
    {
        // Row-major scan that returns the first cell whose standing pair is pairId, or null.
        for (int y = 0; y < LineCount; y++)
        {
            for (int x = 0; x < PointCount; x++)
            {
                PositionSet tmpPos = positions[y][x];
                if (pairId == tmpPos.ExistPairId)
                {
                    return tmpPos;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// ポジション情報を得る
    /// </summary>
    public BattleGridManager.GridPos GetPoint(Vector2 pos)
    {
        // X and Y stay -1 when the point lies in no cell.
        GridPos tmp = new GridPos();

        for (int i = 0; i < LineCount; i++)
        {
            for (int j = 0; j < PointCount; j++)
            {
                // Each test is an axis-aligned box from corner [i, j] to [i + 1, j + 1], about
                // lineW + lineBufW = 2.78 wide, so neighbouring boxes in a row overlap by lineBufW
                // and break keeps the lower column. For example, (-7.0, -1.0) lies in the row 0
                // boxes of columns 3 and 4 and yields X 3, Y 0.
                if (position[i, j].x <= pos.x
                        && position[i + 1, j + 1].x > pos.x
                            && position[i, j].y <= pos.y
                                && position[i + 1, j + 1].y > pos.y)
                {
                    tmp.Y = i;
                    tmp.X = j;
                    break;
                }
            }
        }

        return tmp;
    }

    /// <summary>
    /// Grid coordinates returned by GetPoint; -1 in either field means not found.
    /// </summary>
    public class GridPos
    {
        public int X = -1;
        public int Y = -1;
    }

    /// <summary>
    /// Grid色設定
    /// </summary>
    public void GridTileColorChange()
    {
        for (int i = 0; i < LineCount; i++)
        {
            for (int j = 0; j < PointCount; j++)
            {
                PositionSet tmpPos = positions[i][j];
                BattleMain.GridPosController.GridViewType type = BattleMain.GridPosController.GridViewType.NONE;

                // A standing pair takes priority over enemies when choosing the cell color.
                if (tmpPos.ExistPairId >= 0)
                {
                    type = BattleMain.GridPosController.GridViewType.PAIR;
                }
                else if (tmpPos.IsEnemy)
                {
                    type = BattleMain.GridPosController.GridViewType.ENEMY;
                }
                else
                {
                    type = BattleMain.GridPosController.GridViewType.NONE;
                }

                tmpPos.PosCtr.SetType(type);
            }
        }
    }

    /// <summary>
    /// Grid色設定
    /// </summary>
    public void LineColorClearAll()
    {
        for (int i = 0; i < LineCount; i++)
        {
            for (int j = 0; j < PointCount; j++)
            {
                // Puts every marker back to NONE and forgets the last colored line and point.
                positions[i][j].PosCtr.SetType(BattleMain.GridPosController.GridViewType.NONE);
            }
        }

        lastColorSetLine = -1;
        lastPoint = -1;
    }

    /// <summary>
    /// Gridにプレイヤーがいるかどうかをチェック
    /// </summary>
    /// <param name="pairId">PairId.</param>
    public bool CheckPairStay(int pairId)
    {
        // True if any cell lists pairId as its standing pair.
        for (int i = 0; i < LineCount; i++)
        {
            for (int j = 0; j < PointCount; j++)
            {
                if (positions[i][j].ExistPairId == pairId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Gridにいない場所の正式な登場場所を新規確保
    /// </summary>
    /// <description>
    /// 指定Lineに敵が存在しない場合はとりあえず指定Lineで
    /// 他のLineに敵がいなければ0Lineから調査
    /// いない場合は-1
    /// </description> 
    public int CheckGetEnemyStartPos(int line = -1)  
    {
        if (line != -1)
        {
            if (GetPositionSet(EnemyStartPosX, line).ExistEnemyId.Count <= 0) { return line; }
        }

        for (int i = 0; i < LineCount; i++)
        {
            if (i == line) { continue; }
            if (GetPositionSet(EnemyStartPosX, i).ExistEnemyId.Count <= 0) { return i; }
        }
        
        return -1;  //  座標足らん
    }

    /// <summary>
    /// 敵が作られる場所を取得
    /// </summary>
    public Vector3 GetEnemyStartPos(int lineNo, bool isBoss)
    {
        Vector3 pos = Vector3.zero;
        try
        {
            // Lines past the last row are clamped to it. A negative line only logs and leaves
            // Vector3.zero, and any exception, such as EnemyStartPosX outside the columns, is
            // logged with the same zero result. isBoss only appears in the log.
            if (lineNo >= positions.Length)
            {
                Debug.LogWarning("Over Line:" + lineNo);
                lineNo = positions.Length - 1;
            }

            if (lineNo < 0) { Debug.LogWarning("GetEnemyStartPos: Error=" + lineNo); }
            else
            {
                pos = positions[lineNo][EnemyStartPosX].PosObj.transform.position;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message + "/lineNo:" + lineNo + " EnemyStartPosX:" + EnemyStartPosX + " isBoss:" + isBoss);
        }

        return pos;
    }

    /// <summary>
    /// ポジション情報を得る
    /// </summary>
    public PositionSet GetEnemyPositionSet(int enemyId)
    {
        // Returns the first cell, in row-major order, whose stack contains enemyId, or null.
        for (int y = 0; y < LineCount; y++)
        {
            for (int x = 0; x < PointCount; x++)
            {
                if (positions[y][x].ExistEnemyId.Contains(enemyId))
                {
                    return positions[y][x];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// PairIDからポジション情報を得る
    /// </summary>
    public PositionSet GetPlayerPairPositionSet(int PairId)
    {
        // Same row-major search as GetPairPositionSet.
        for (int y = 0; y < LineCount; y++)
        {
            for (int x = 0; x < PointCount; x++)
            {
                if (positions[y][x].ExistPairId == PairId)
                {
                    return positions[y][x];
                }
            }
        }

        return null;
    }

    public float GetWorldX(int x, int y, bool isBoss)
    {
        // Reads the marker's world x directly, without GetPosition's clamping, so indices must
        // already be in range.
        float retX = positions[y][x].PosObj.transform.position.x;
        return retX;
    }

    public float GetWorldY(int lineNo, bool isBoss)
    {
        // All corners in a row share one y, so the row's y can be taken from its enemy start cell.
        // A negative line yields 0 because GetEnemyStartPos then returns Vector3.zero.
        Vector2 pos = GetEnemyStartPos(lineNo, isBoss);
        return pos.y;
    }

    /// <summary>
    /// One free candidate cell with its distance to the search origin.
    /// </summary>
    private class SercheSet
    {
        public int X;
        public int Y;
        public float Dis;

        public SercheSet(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// 空いている座標を検索
    /// </summary>
    public PositionSet SerchePosition(int x, int y)
    {
        // The origin is clamped through GetPosition, so an out-of-range (x, y) still searches from
        // an edge cell.
        Vector2 pos = GetPosition(x, y);

        // Only columns 4 to 9 of each row are candidates.
        int serchTop = 4;
        int serchLast = 9;

        List<SercheSet> sList = new List<SercheSet>();
        for (int i = 0; i < LineCount; i++)
        {
            for (int j = serchTop; j <= serchLast; j++)
            {
                // Free means no standing pair and no enemy. Cells already chosen as move targets
                // by other pairs still count as free.
                if (positions[i][j].ExistPairId < 0 && !positions[i][j].IsEnemy)
                {
                    SercheSet tmp = new SercheSet(j, i);
                    tmp.Dis = Vector2.Distance(pos, positions[i][j].PosObj.transform.position);
                    sList.Add(tmp);
                }
            }
        }

        if (sList.Count <= 0) { return null; }

        // OrderBy is stable, so among equal distances the earlier row wins, then the lower column.
        SercheSet result = sList.OrderBy(e => e.Dis).First();

        return positions[result.Y][result.X];
    }

    /// <summary>
    /// 存在する長さを抽出
    /// </summary>
    public int GetLineExistCount(bool isChara, CHECK_LINE checkLine, int startX, int startY)
    {
        int xNow = 0;
        int yNow = 0;
        int xBuf = startX;
        int yBuf = startY;
        int count = 0;

        switch (checkLine)
        {
            case CHECK_LINE.UP:     { yNow = 1; } break;
            case CHECK_LINE.DOWN:   { yNow = -1; } break;
            case CHECK_LINE.LEFT:   { xNow = -1; } break;
            case CHECK_LINE.RIGHT:  { xNow = 1;} break;
        }

        while (true)
        {
            // The walk is confined to columns 3 to 9 and rows 0 to 2. It counts the start cell
            // itself and stops at the first cell without a pair (isChara) or without enemies. For
            // example, pairs at columns 4 and 5 of row 1 with column 6 empty give 2 for RIGHT from
            // (4, 1). A start outside the bounds gives 0.
            if (xBuf < 3 || xBuf > 9 ||  yBuf < 0 || yBuf > 2) { break; }
            PositionSet pos = GetPositionSet(xBuf, yBuf);
            if (isChara) { if (pos.ExistPairId < 0) { break;} }
            else { if (pos.ExistEnemyId.Count <= 0) { break;} }
                
            count++;
            xBuf += xNow;
            yBuf += yNow;
        }

        return count;
    }

    /// <summary>
    /// 指定方向に連続して存在するfootingの合計を返す
    /// </summary>
    public float GetLineExistFooting(bool isChara, CHECK_LINE checkLine, int startX, int startY)
    {
        float result = 0;
        int xNow = 0;
        int yNow = 0;
        int xBuf = startX;
        int yBuf = startY;

        switch (checkLine)
        {
            case CHECK_LINE.UP:     { yNow = 1; } break;
            case CHECK_LINE.DOWN:   { yNow = -1; } break;
            case CHECK_LINE.LEFT:   { xNow = -1; } break;
            case CHECK_LINE.RIGHT:  { xNow = 1;} break;
        }

        UnityEngine.Debug.Log("startX:" + startX + " startY:" + startY + " isChara:" + isChara);
        while (true)
        {
            UnityEngine.Debug.Log("checkX:" + xBuf + " checkY:" + yBuf + " resFooting:" + result);
            // This walk allows columns 2 to 10, wider than the 3 to 9 of GetLineExistCount.
            if (xBuf < 2 || xBuf > 10 || yBuf < 0 || yBuf > 2) { UnityEngine.Debug.Log("GetLineExistFooting: isChara:" + isChara + " checkX:" + xBuf + " checkY:" + yBuf); break; }
            float tmp = 0f;
            PositionSet pos = GetPositionSet(xBuf, yBuf);
            // Only a cell with no pair ends the walk. A pair id missing from PlayerManager adds
            // nothing but the walk continues.
            if (isChara) { if (pos.ExistPairId < 0) { UnityEngine.Debug.Log("Pair End"); break;} else {
                    if (PlayerManager.Instance.Pairs.ContainsKey(pos.ExistPairId)) { tmp += PlayerManager.Instance.Pairs[pos.ExistPairId].Footing; }
                } }
            else { if (pos.ExistEnemyId.Count <= 0) { UnityEngine.Debug.Log("Enemy End"); break;} 
            
                // Each cell adds the footing of all its stacked enemies, and ids not in
                // EnemyManager add nothing. For example, enemies with footing 1.5 and 2 at (8, 0),
                // one with footing 1 at (7, 0) and an empty (6, 0) give 4.5 for LEFT from (8, 0).
                List<int> enemyIdSet = pos.ExistEnemyId.ToList();
                foreach(int enemyId in enemyIdSet)
                {
                    if (EnemyManager.Instance.Enemys.ContainsKey(enemyId))
                    {
                        tmp += EnemyManager.Instance.Enemys[enemyId].footing;
                    }
                }
            }
            result += tmp;
            UnityEngine.Debug.Log("resFooting:" + result);
            xBuf += xNow;
            yBuf += yNow;
        }

        UnityEngine.Debug.Log("res:" + result);
        return result;
    }

    /// <summary>
    /// spawn用の空き行を取得
    /// </summary>
    /// <returns>空き行/なし(-1)</returns>
    public int GetEnptyPairLine()
    {
        for (int i = 0; i < LineCount; i++)
        {
            bool isPairExist = false;

            for (int k = 0; k < PointCount; k++)
            {
                // Returns the first row, from row 0, in which no column has a standing pair, or -1
                // when every row has one.
                if (positions[i][k].ExistPairId != -1)
                {
                    isPairExist = true; break;
                }
            }

            if (isPairExist == false)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// 最もHpの低いプレイヤーのレーン
    /// </summary>
    /// <returns></returns>
    public int GetLowHpPairLine()
    {
        List<PlayerPair> checkList = PlayerManager.Instance.Pairs.Values.ToList();
        int minHp = int.MaxValue;
        PlayerPair targetPair = null;

        foreach(PlayerPair pair in checkList)
        {
            // Pairs with no HP left are skipped. The <= test lets a later pair with equal HP
            // replace an earlier one, so ties go to whichever comes last in the dictionary's
            // enumeration. The result is that pair's currentGameY, or -1 when none is alive.
            if (pair.CurrentHp > 0 && pair.CurrentHp <= minHp)
            {
                minHp = pair.CurrentHp;
                targetPair = pair;
            }
        }

        if (targetPair != null)
        {
            return targetPair.currentGameY;
        }
        return -1;
    }

    /// <summary>
    /// 透明制御
    /// </summary>
    /// <param name="material"></param>
    /// <param name="blendMode"></param>
    public void SetBlendMode(Material material, Mode blendMode)
    {
        // Switches a material between the four blend setups by setting the RenderType tag, the
        // source and destination blend factors, depth writing, the alpha keywords and the render
        // queue.
        switch (blendMode)
        {
            case Mode.Opaque:
                material.SetOverrideTag("RenderType", string.Empty);
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                material.SetInt("_ZWrite", 1);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                // A render queue of -1 makes the material use its shader's own queue.
                material.renderQueue = -1;

                break;

            case Mode.Cutout:
                material.SetOverrideTag("RenderType", "TransparentCutout");
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                material.SetInt("_ZWrite", 1);
                material.EnableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                // Cutout keeps depth writes and uses alpha testing in the AlphaTest queue.
                material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.AlphaTest;

                break;

            case Mode.Fade:
                material.SetOverrideTag("RenderType", "Transparent");
                // Fade multiplies the color by its alpha. Transparent below expects premultiplied
                // color and uses One as the source factor.
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                material.SetInt("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.EnableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;

                break;

            case Mode.Transparent:
                material.SetOverrideTag("RenderType", "Transparent");
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                material.SetInt("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                break;
        }
    }

    /// <summary>
    /// Occupancy record for one grid cell together with its marker object.
    /// </summary>
    public class PositionSet
    {
        /// <summary>
        /// The enemy set and delete methods keep this true while ExistEnemyId is non-empty; other
        /// code tests this flag instead of the list.
        /// </summary>
        public bool IsEnemy             = false;
        /// <summary>
        /// -1 means no pair stands here; any value of 0 or more is a pair id.
        /// </summary>
        public int ExistPairId          = -1;

        public List<int> ExistEnemyId;
        /// <summary>
        /// Ids of pairs moving toward this cell; several pairs may be listed.
        /// </summary>
        public List<int> MoveTargetPairId;

        public GameObject PosObj;
        public BattleMain.GridPosController PosCtr;

        /// <summary>
        /// PosX is the column and PosY the row, as passed by CreateMesh.
        /// </summary>
        public int PosX                 = 0;
        public int PosY                 = 0;

        public PositionSet(int x, int y)
        {
            ExistEnemyId        = new List<int>();
            MoveTargetPairId    = new List<int>();
            PosX                = x;
            PosY                = y;
        }
    }

	/// <summary>
	/// Destroy this instance.
	/// </summary>
	private void OnDestroy()
	{
		// Clears the static Instance so nothing reaches a destroyed grid through it.
		Instance = null;
	}
    #endregion
}
