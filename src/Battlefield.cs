/*
 * Converts board and stand-by positions of chessmen into local positions for placing objects under
 * the battlefield. getLocalPositionByChessman picks a conversion by the chessman's type, camp and
 * inBattle flag. Hero leaders and hero hand pieces go to fixed stand-by slots, and dungeon pieces
 * that are off the board go to a single dungeon position. Pieces in battle go through the board
 * lookup tables.
 */
using UnityEngine;

public class Battlefield : DCBase {
    public float widthOfCheck;      //  木床间距
    public float heightOfCheck;     //  木床间距
    public int columnNum;
    public int rowNum;

    public UnitController unitController;
    public CastleController castleController;       //  格子管理
    public ChestController chestController;         //  宝箱管理
    public Transform unitFolder;                    //  英雄/怪物
    public Transform flagFolder;                    //  旗帜/城堡
    public Transform castleFolder;                  //  格子
    public Transform chestFolder;                   //  宝箱
    public Transform numberFolder;                  //  数字
    public Transform effectFolder;                  //  特效

    /// <summary>
    /// Local x and y for each column and row index; a board point (2, 1) maps to (256, 130).
    /// </summary>
    private float[] xOffset = {0, 128, 256, 383, 510};
    private float[] yOffset = {2, 130, 256, 383, 508};

    /// <summary>
    /// 棋盘坐标转换成局部坐标
    /// </summary>
    public Vector3 pointToLocalPosition(Vector3 point, float z = 0) {
        //  point outside battlefield get useless position wait for remove
        if (isOutside(point)) {
            // Off-board points skip the tables and are scaled by the cell size, e.g. (-1, 0) gives
            // (-widthOfCheck, 0, z).
            return new Vector3(point.x * widthOfCheck, point.y * heightOfCheck, z);
        }
        return new Vector3(xOffset[(int)point.x], yOffset[(int)point.y], z);
    }

    /// <summary>
    /// 待用区坐标转换成局部坐标
    /// </summary>
    public  Vector3 localPositionByStack(int index) {
        switch (index) {
            case 0: return new Vector3(4, -189, 0);
            case 1: return new Vector3(138, -189, 0);
            case 2: return new Vector3(373, -189, 0);
            case 3: return new Vector3(507, -189, 0);
            default:
                Debug.LogWarning("[Battlefield][localPositionByStack] Get position with incorrect index: "+index);
                return Vector3.zero;
        }
    }
    /// <summary>
    /// 恶魔城的位置
    /// </summary>
    /// <returns>The position of dungeon.</returns>
    public  Vector3 localPositionOfDungeon()
    {
        return new Vector3(256, 760);

    }
    /// <summary>
    /// 获取角色在局部坐标系的位置（可在战场以及待用区）
    /// </summary>
    public Vector3 getLocalPositionByChessman(Chessman chessman) {
        GamePlayManager gm = GamePlayManager.instance;
        if (chessman.type == Chessman.ChessmanType.Leader) {
            if(chessman.camp==DCPlayer.Camp.Hero)
            {
                // Hero leaders start at stand-by slot 2, so the first leader sits at (373, -189)
                // and the second at (507, -189).
                return localPositionByStack(gm.hero.leader.IndexOf (chessman)+2);
                
            }
            else
            {
                return localPositionOfDungeon();
            }
        } else if (chessman.inBattle) {
            return pointToLocalPosition(chessman.point);
        } else {
			if(chessman.camp==DCPlayer.Camp.Hero)
            	return localPositionByStack(gm.hero.hand.IndexOf(chessman));
			else
				return localPositionOfDungeon();
        }
    }

    /// <summary> 
    /// 返回棋盘坐标是否出界
    /// </summary>
    public bool isOutside(Vector3 point) {
        // Bounds are half-open: x from 0 to columnNum - 1 and y from 0 to rowNum - 1 count as
        // inside.
        if (point.x < 0 || point.y < 0 || point.x >= columnNum || point.y >= rowNum) {
            return true;
        }
        else {
            return false;
        }
    }

}
