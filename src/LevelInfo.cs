using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
/// <summary>
/// 关卡数据信息类
/// </summary>
public class LevelInfo
{
    /// <summary>
    /// Set per level for automated test runs; stays false unless a caller turns it on.
    /// </summary>
    public bool AutoTest = false;

    /// <summary>
    /// 测试关卡用的参数
    /// </summary>
    public int TestCount;

    /// <summary>
    /// 关卡id
    /// </summary>
    public int levelID;

    /// <summary>
    /// 关卡类型
    /// </summary>
    public LevelType levelType;

    /// <summary>
    /// 关卡名字
    /// </summary>
    public string levelName;

    /// <summary>
    /// 行数
    /// </summary>
    public int rows = 9;

    /// <summary>
    /// 列数
    /// </summary>
    public int cols = 9;

    /// <summary>
    /// 道具格子的列数
    /// </summary>
    public int propsCols = 10;

    /// <summary>
    /// 道具栏的格子与上面游戏地图的间隔
    /// </summary>
    public int propsSpace;

    /// <summary>
    /// 关卡星级
    /// </summary>
    public LevelStar levelStar = new LevelStar();

    /// <summary>
    /// 关卡限制
    /// </summary>
    public LevelLimit levelLimit = new LevelLimit();

    /// <summary>
    /// 关卡的初始小球信息
    /// </summary>
    public List<int> levelBaseBallList = new List<int>();

    /// <summary>
    /// 胜利目标
    /// </summary>
    public LevelVictoryTarget levelVictoryTarget = new LevelVictoryTarget();

    /// <summary>
    /// 关卡出口边设置列表
    /// </summary>
    public List<LevelBallExitSetting> levelBallExitSettingList = new List<LevelBallExitSetting>();

    /// <summary>
    /// 设置那些球是落下的
    /// </summary>
    public List<LevelBallExitFallSetting> levelBallExitFallSettingList = new List<LevelBallExitFallSetting>();
    /// <summary>
    /// 关卡的方块信息
    /// </summary>
    public List<ArrayList> levelSquareInfo = new List<ArrayList>();
    /// <summary>
    /// 关卡行边界信息
    /// </summary>
    public List<ArrayList> levelRowBorderInfo = new List<ArrayList>();
    /// <summary>
    /// 关卡列边界信息
    /// </summary>
    public List<ArrayList> levelColBorderInfo = new List<ArrayList>();
    /// <summary>
    /// 关卡传送点信息
    /// </summary>
    public List<ArrayList> levelPortal = new List<ArrayList>();
    /// <summary>
    /// 逐步替换为新的传送点模式
    /// </summary>
    public List<PortalInfo> newlevelPortal = new List<PortalInfo>();

    /// <summary>
    /// 记录着冰块信息
    /// </summary>
    public List<IceInfo> levelAreaAnimal = new List<IceInfo>();
    /// <summary>
    /// 关卡的道具栏列数
    /// </summary>
    public List<int> moveInterval = new List<int>();


    /// <summary>
    /// Kept alongside the portal lists; its meaning is not set by this class.
    /// </summary>
    public int portalInfo;
    /// <summary>
    /// 是否是单向传送门
    /// </summary>
    public bool isSinglePortal = false;
    /// <summary>
    /// 切换的地图数
    /// </summary>
    public int qieMap;
    /// <summary>
    /// 第一张第一行开始到第几列
    /// </summary>
    public int fristMapRow;
    /// <summary>
    /// 新的切换目标类型
    /// </summary>
    public List<ChangeMap> changeMapTargetList = new List<ChangeMap> ();


}

/// <summary>
/// 关卡根信息
/// </summary>
public class RootJson
{
    /// <summary>
    /// Root object for a level file; the level list starts empty so serialization never sees null.
    /// </summary>
    public List<LevelInfo> levelInfo = new List<LevelInfo>();
}

/// <summary>
/// 写测试关卡请求的参数类
/// </summary>
public class TestLevelInfo
{
    /// <summary>
    /// Request payload sent to the test server, so field names and defaults are part of the wire
    /// format.
    /// </summary>
    public int Opcode = 1;
    public string ID;
    public string Inbox;

    /// <summary>
    /// Fixed default seed, so repeated test runs replay the same random sequence unless the caller
    /// changes it.
    /// </summary>
    public int Seed = 1;

    /// <summary>
    /// 模拟操作次数
    /// </summary>
    public int Avg = 2;

    /// <summary>
    /// 模拟操作列表
    /// </summary>
    public List<ArrayList> ActionList;
    /// <summary>
    /// Caller identifier for the test request; left at zero when unset.
    /// </summary>
    public int User;

    /// <summary>
    /// 关卡内容数据
    /// </summary>
    public string MapData;

    /// <summary>
    /// 通关测试的数量
    /// </summary>
    public int PlayCount;

    /// <summary>
    /// 是否是Windos关卡编辑器测试
    /// </summary>
    public bool WindowsEditor = true;

    /// <summary>
    /// 测试游戏中初始携带的道具,这个只会在效果关的时候起作用
    /// </summary>
    public List<int> InitRes;
    /// <summary>
    /// Left at zero unless the caller sets it; its meaning comes from the server.
    /// </summary>
    public int RedPacket;

    public int Guding;

    public List<int> RollList;
}

/// <summary>
/// 服务器测试关卡返回json解析参数类
/// </summary>
public class TestServerCodeInfo
{
    /// <summary>
    /// Parsed from the server reply; these defaults remain only when the reply omits a field.
    /// </summary>
    public int Opcode = 666;
    public int row = 1;
    public int col = 1;
    public int action = 1;
    public string stepList = string.Empty;
}

/// <summary>
/// 道具信息类
/// </summary>
public class PorpsInfo
{
    public string name;
    public int id;
    public string imageName;
    public string propsType;
}

/// <summary>
/// Wrapper so the props list serializes under a named key.
/// </summary>
public class PropsInfoList
{
    public List<PorpsInfo> propsInfoList = new List<PorpsInfo>();
}

/// <summary>
/// 关卡限制信息
/// </summary>
public class LevelLimit
{
    /// <summary>
    /// 关卡限制类型
    /// </summary>
    public LevelLimitType limitType;
    /// <summary>
    /// 移动次数
    /// </summary>
    public int moveNumber;
    /// <summary>
    /// 时间
    /// </summary>
    public int time;
}

/// <summary>
/// 关卡星级信息
/// </summary>
public class LevelStar
{
    /// <summary>
    /// 关卡星级
    /// </summary>
    public int starLevel = 3;
    /// <summary>
    /// 三星分数
    /// </summary>
    public List<int> starScore = new List<int>();
}

/// <summary>
/// 关卡胜利目标
/// </summary>
public class LevelVictoryTarget
{
    /// <summary>
    /// 目标分数
    /// </summary>
    public int targetScore;

    /// <summary>
    /// 目标类型
    /// </summary>
    public LevelTarget targetType = LevelTarget.Both;

    /// <summary>
    /// 收集的物品ID
    /// </summary>
    public List<int> collectListID = new List<int>();
    /// <summary>
    /// 所要收集的物品数量
    /// </summary>
    public List<int> collectListNumber = new List<int>();
}

/// <summary>
/// Per-map collect goals for map switching, paired by index like the victory target lists.
/// </summary>
public class ChangeMap
{
    /// <summary>
    /// 每种地图的目标数量
    /// </summary>
    public List<int> collectListID = new List<int>();
    /// <summary>
    /// 所要收集的物品数量
    /// </summary>
    public List<int> collectListNumber = new List<int>();
}

/// <summary>
/// 球的出口边缘类
/// </summary>
public class LevelBallExitSetting
{
    /// <summary>
    /// 小球id
    /// </summary>
    public int propsID ;
    /// <summary>
    /// These four counts are stored per exit edge and read by the spawn logic, not checked here.
    /// </summary>
    public int moveStep;
    public int roundNumber;
    public int maxNumber;
    public int minNumber;
    /// <summary>
    /// 判断方块生成小球时，是生成实体小球，
    /// 还是生成一个孔里装着个小球在转着的通道，
    /// 如果没有通道 则 > 0表示生成的下落距离
    /// </summary>
    public int capsNumber;
    /// <summary>
    /// 生成小球后，决定三星过半步数还是下半枚小球
    /// </summary>
    public int specialNum;
}

/// <summary>
/// 新的传送门信息
/// </summary>
public class PortalInfo
{
    /// <summary>
    /// Entry and exit cells of one portal, each an untyped list as read back from JSON.
    /// </summary>
    public ArrayList goIn = new ArrayList(); 
    public ArrayList goOut = new ArrayList(); 
}
/// <summary>
/// 冰块信息
/// </summary>
public class IceInfo
{
    /// <summary>
    /// 使用什么方块，默认1，由下往上一层冰，
    /// </summary>
    public string finfo;
    /// <summary>
    /// 使用什么方块，默认1 ， 由上往下一层冰，
    /// </summary>
    public string tinfo;
    /// <summary>
    /// 冰块方向
    /// </summary>
    public int direction;
    /// <summary>
    /// 所有冰块统一使用，1100000为起始值，
    /// </summary>
    public int Id = 1100000;
}
/// <summary>
/// Default exit ball ID matches the ice block starting ID of 1100000.
/// </summary>
public class LevelBallExitFallSetting
{
    public int exitBallID = 1100000;
    public List<int> propsIDList = new List<int>();
}
/// <summary>
/// 记录各地图元素类，
/// </summary>
public class LevelBallExitList
{
    /// <summary>
    /// Wrapper so the exit settings list serializes under a named key.
    /// </summary>
    public List<LevelBallExitSetting> levelBallExitList = new List<LevelBallExitSetting>();
}
/// <summary>
/// 新地图类，
/// </summary>
public class NewMapInfo
{
    /// <summary>
    /// 是否是单向传送门
    /// </summary>
    public bool isSinglePortal = false;
    /// <summary>
    /// 关卡的方块信息
    /// </summary>
    public List<ArrayList> levelSquareInfo = new List<ArrayList>();
    /// <summary>
    /// 关卡行边界信息
    /// </summary>
    public List<ArrayList> levelRowBorderInfo = new List<ArrayList>();
    /// <summary>
    /// 关卡列边界信息
    /// </summary>
    public List<ArrayList> levelColBorderInfo = new List<ArrayList>();
    /// <summary>
    /// 关卡传送点信息
    /// </summary>
    public List<PortalInfo> levelPortal = new List<PortalInfo>();
    /// <summary>
    /// 记录着冰块信息
    /// </summary>
    public List<IceInfo> levelAreaAnimal = new List<IceInfo>();
}
