/// <summary>
/// 关卡类型; the level folders are named after these members.
/// </summary>
public enum LevelType
{
    Main,
    Special,
    Activity
}

/// <summary>
/// 道具类型
/// </summary>
public enum PropsType
{
    None,
    BallType,
    BgType,
    BorderType
}

/// <summary>
/// 胜利目标类型
/// </summary>
public enum LevelTarget
{
    Both
}

/// <summary>
/// 关卡限制类型
/// </summary>
public enum LevelLimitType
{
}
