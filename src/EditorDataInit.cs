/*
 * Loads the level editor's prop configuration from three XML files (ball, background, border) and
 * maps each prop ID to an icon ID and to a texture read from a PNG file. It also lists, steps
 * through and deletes level files on disk. One lazily created instance holds all caches, and each
 * prop lookup first calls InitAllPropsInfo while the ID dictionary is still null, so the first
 * query triggers all XML and image loading. Textures in the per-type lists are the same objects as
 * those in the icon cache, which lets a texture be mapped back to its prop ID. Level IDs come from
 * file names, are sorted numerically and are stepped through with wraparound.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;

public class EditorDataInit
{
    static EditorDataInit _instance;

    /// <summary>
    /// Created on first read of Instance and reused afterwards; every member works on this one
    /// object's caches.
    /// </summary>
    public static  EditorDataInit Instance
    {
        get
        {
            if (_instance==null)
            {
                _instance = new EditorDataInit();
                return _instance;
            }
            else
            {
                return _instance;
            }
        }
    }

    //策划道具信息类
    private PropsInfoList propsList;

    //策划道具信息合集
    private Dictionary<string, string> allPropsList;
    //道具状态图片合集
    private List<Texture> ballTypeImageList;

    /// <summary>
    /// Like the ball list above, each image list is filled in XML order together with the matching
    /// ID list, so index i of an image list is the icon of entry i in that type's ID list; an entry
    /// is null when its PNG is missing.
    /// </summary>
    private List<Texture> bgTypeImageList;

    private List<Texture> borderTypeImageList;

    //道具状态ID合集
    private List<string> ballTypeIdList;

    private List<string> bgTypeIdList;

    private List<string> borderTypeIdList;

    //读取的图片保存字典
    private Dictionary<string, Texture> allPropsImage;

    private Texture propsImage;

    /// <summary>
    /// Folder of the icon PNGs; file names are icon IDs plus ".png", the same folder SetOtherImage
    /// reads from.
    /// </summary>
    string loadpath = Application.dataPath + "/LevelEditor/Textures/";


    /// <summary>
    /// Returns the cached list object itself, not a copy, so a caller that changes it changes what
    /// later calls see; any other type logs an error and yields null.
    /// </summary>
    public List<Texture> getPropsImageList(PropsType propsType)
    {
        if (allPropsList == null)
        {
            InitAllPropsInfo();
        }       
        switch (propsType)
        {
            case PropsType.BallType:
                return ballTypeImageList;
            case PropsType.BgType:
                return bgTypeImageList;
            case PropsType.BorderType:
                return borderTypeImageList;
            default:
                Debug.LogError("请输入正确的关卡类型");
                return null;
        }
    }   
   
    /// <summary>
    /// 根据编辑器存储的关卡ID读取道具图片信息
    /// </summary>
    /// <param name="propsID"></param>
    /// <returns></returns>
    public Texture SetPropsImage(int propsID)
    {
        Texture texture = null;
        // During InitAllPropsInfo both caches already exist, so this check never re-enters
        // initialization from inside its loading loops.
        if (allPropsImage == null || allPropsList == null)
        {
            InitAllPropsInfo();
        }
        
        // Maps prop ID to icon ID, then icon ID to a cached texture; on a cache miss the PNG is
        // read from disk but not stored back, so repeated misses each load a new texture.
        if (allPropsList.ContainsKey(propsID.ToString()))
        {
            string str = string.Empty;
            allPropsList.TryGetValue(propsID.ToString(), out str);
            allPropsImage.TryGetValue(str, out texture);
            if (texture == null)
            {
                texture = GetImageLoadByIO(str);
            }
        }
        else
        {
            Debug.LogError("配置表中不包含这个道具的配置信息,道具id为："+ propsID);
        }
        return texture;
    }

    /// <summary>
    /// 设置编辑器颜色图标前景背景图片
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Texture SetOtherImage(string id)
    {
        // Reads any PNG named by id from the editor texture folder without caching, and returns
        // null when the file is absent.
        string path = Application.dataPath + "/LevelEditor/Textures/" + id + ".png";
        if (File.Exists(path))
        {
            FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Read);
            fs.Seek(0, SeekOrigin.Begin);
            byte[] texbuffer = new byte[fs.Length];
            fs.Read(texbuffer, 0, (int)fs.Length);
            fs.Close();
            fs.Dispose();
            fs = null;
            int texWidth = 50;
            int texHeight = 50;
            // The 50x50 size is only a starting size: LoadImage replaces it with the PNG's own
            // dimensions.
            Texture2D tex2D = new Texture2D(texWidth, texHeight);
            tex2D.LoadImage(texbuffer);
            return tex2D;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 读取图片
    /// </summary>
    /// <param name="iconId"></param>
    /// <returns></returns>
    public Texture2D GetImageLoadByIO(string iconId)
    {
        // Same loading steps as SetOtherImage, keyed by icon ID through loadpath; each call yields
        // a new Texture2D.
        if (!File.Exists(loadpath + iconId + ".png"))
        {
            return null;
        }
        //知识点1——————将指定路径下面的图片读取成二进制的格式 
        FileStream files = new FileStream(loadpath + iconId + ".png", FileMode.OpenOrCreate, FileAccess.Read);
        files.Seek(0, SeekOrigin.Begin);
        byte[] bytes = new byte[files.Length];
        files.Read(bytes, 0, (int)files.Length);
        files.Close();
        files.Dispose();
        files = null;
        int ExpectWidth = 50;
        int ExpectHeight = 50;
        Texture2D sceneTexture2D = new Texture2D(ExpectWidth, ExpectHeight);
        sceneTexture2D.LoadImage(bytes);
        return sceneTexture2D;
    }

    /// <summary>
    /// 通过图片获取道具ID
    /// </summary>
    /// <param name="image"></param>
    /// <returns></returns>
    public int GetPropsID(Texture image)
    {
        int id = 0;
        if (allPropsList == null)
        {
            InitAllPropsInfo();
        }
        // Matching is by object, so only textures handed out by this cache since the last
        // initialization are found; the icon ID found is then mapped back to a prop ID. A null
        // image matches the first icon whose PNG failed to load. Returns 0 when nothing matches.
        if (allPropsImage.ContainsValue(image))
        {
            foreach (var item in allPropsImage)
            {
                if (item.Value == image)
                {
                    string key = item.Key;
                    id = GetPropsID(key);
                    return id;
                }
            }   
        }
        else
        {
            Debug.LogError("配置表中不包含这个道具的配置信息,道具id为：" + id);
        } 
        return id;
    }


    /// <summary>
    /// 通过图片的名称获取道具ID
    /// </summary>
    /// <param name="imageName"></param>
    /// <returns></returns>
    public int GetPropsID(string imageName)
    {
        int id = 0;
        if (allPropsList == null)
        {
            InitAllPropsInfo();
        }
        // Several IDs may share one icon; the first in dictionary order is returned, and int.Parse
        // throws if that ID is not numeric.
        if (allPropsList.ContainsValue(imageName))
        {
            foreach (var item in allPropsList)
            {
                if (item.Value == imageName)
                {
                    id = int.Parse(item.Key);
                    return id;
                }
            }
        }
        else
        {
            Debug.LogError("配置表中不包含这个道具的配置信息,道具id为：" + id);
        }
        return id;
    }

    //根据道具ID获取道具类型
    public PropsType GetPropsType(int cid)
    {
        PropsType type = PropsType.None;
        if (allPropsList == null)
        {
            InitAllPropsInfo();
        }
        // The three checks are not exclusive, so a later list would override an earlier one; after
        // a successful init an ID sits in only one list, since allPropsList.Add rejects duplicate
        // keys.
        if (ballTypeIdList.Contains(cid.ToString()))
        {
            type = PropsType.BallType;
        }
        if (bgTypeIdList.Contains(cid.ToString()))
        {
            type = PropsType.BgType;
        }
        if (borderTypeIdList.Contains(cid.ToString()))
        {
            type = PropsType.BorderType;
        }
        if (type==PropsType.None)
        {
            Debug.LogError("该道具类型不存在，道具ID为："+cid);
        }
        return type;
    }
        
    //获取当前存在的关卡数量
    public List<string> GetLevelCount(LevelType type,bool isTestData)
    {
        // Collects the file names, without extension, of every level file under the chosen folder
        // and its subfolders, then sorts them as numbers.
        List<string> levelIdList = new List<string>();
        string Path = string.Empty;
        if (isTestData)
        {
            Path = Application.dataPath + "/LevelEditor//LevelData/Test/" + type.ToString();
        }
        else
        {
            Path = Application.dataPath + "/LevelEditor//LevelData/OfficialTest/" + type.ToString();
        }
        //获取阶段信息
        if (Directory.Exists(Path))
        {
            DirectoryInfo direction = new DirectoryInfo(Path);
            // AllDirectories also picks up files in subfolders, so files with the same name in
            // different subfolders give duplicate IDs.
            FileInfo[] files = direction.GetFiles("*", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                //不显示meta文件将Json文件名添加到容器中
                if (files[i].Name.EndsWith(".meta"))
                {
                    continue;
                }
                string Id= System.IO.Path.GetFileNameWithoutExtension(files[i].ToString());
                levelIdList.Add(Id);
            }
            // Bubble sort by numeric value: files 10, 2 and 1 end up as 1, 2, 10, where string
            // order would give 1, 10, 2. A name that is not an integer makes int.Parse throw.
            for (int i = 0; i < levelIdList.Count - 1; i++)
            {
                for (int j = 0; j < levelIdList.Count - 1 - i; j++)
                {
                    if (int.Parse(levelIdList[j]) > int.Parse(levelIdList[j + 1]))
                    {
                        string temp = levelIdList[j];
                        levelIdList[j] = levelIdList[j + 1];
                        levelIdList[j + 1] = temp;
                    }
                }
            }
            return levelIdList;
        }
        // A missing folder only logs: the empty list makes callers such as GetAllowLeveId return
        // 0.
        Debug.Log("不存在关卡信息路劲，当前关卡类型为："+type);
        return levelIdList;
      
    }
    /// <summary>
    /// 获取编辑器的关卡ID
    /// </summary>
    /// <param name="type"></param>
    /// <param name="isNext"></param>
    /// <param name="curID"></param>
    /// <param name="isTestData"></param>
    /// <returns></returns>
    public int GetAllowLeveId(LevelType type,bool isNext,int curID,bool isTestData)
    {
        List<string> levelIdList = new List<string>();
        int levelId = 0;
        // curID is raised to the lowest ID of its type's range (1, 1001 or 2001) before searching;
        // any other type leaves the list empty and the method returns 0.
        switch (type)
        {
            case LevelType.Main:
                if (curID < 1)
                {
                    curID = 1;
                }
                levelIdList = GetLevelCount(LevelType.Main,isTestData);
                break;
            case LevelType.Special:
                if (curID < 1001)
                {
                    curID = 1001;
                }
                int SpecialCount = GetLevelCount(LevelType.Special, isTestData).Count;
                levelIdList = GetLevelCount(LevelType.Special, isTestData);
                break;
            case LevelType.Activity:
                if (curID < 2001)
                {
                    curID = 2001;
                }
                int ActivityCount = GetLevelCount(LevelType.Activity, isTestData).Count;
                levelIdList = GetLevelCount(LevelType.Activity, isTestData);
                break;
            default:
                break;
        }
        // When curID is a listed level, step to its neighbour with wraparound: with 1001, 1003,
        // 1007, next of 1007 is 1001 and previous of 1001 is 1007.
        for (int i = 0; i < levelIdList.Count; i++)
        {
            if (levelIdList[i]==curID.ToString())
            {
                if (isNext)
                {
                    if (i+1>=levelIdList.Count)
                    {
                        return int.Parse(levelIdList[0]);
                    }
                    else
                    {
                        return int.Parse(levelIdList[i + 1]);
                    }
                }
                else
                {
                    if (i-1<0)
                    {
                        return int.Parse(levelIdList[levelIdList.Count-1]);
                    }
                    else
                    {
                        return int.Parse(levelIdList[i - 1]);
                    }
                }
            }
        }

        // curID is not a listed level, so pick by value instead: with 1001, 1003, 1007, next of
        // 1004 is 1007 and next of 1010 wraps to 1001.
        if (isNext)
        {
            for (int i = 0; i < levelIdList.Count; i++)
            {
                // The first larger ID is next; above the last wraps to the first.
                if (curID < int.Parse(levelIdList[i]))
                {
                    return int.Parse(levelIdList[i]);
                }
            }
            if (levelIdList.Count > 0)
            {
                return int.Parse(levelIdList[0]);
            }
        }
        else
        {
            // Previous is the ID just below the first larger one: previous of 1004 is 1003, and
            // previous of 1002 wraps to 1007. If curID is above every listed ID, no larger one
            // exists and the call falls through to return 0.
            for (int i = 0; i < levelIdList.Count; i++)
            {
                if (curID < int.Parse(levelIdList[i]))
                {
                    if (i - 1 < 0)
                    {
                        return int.Parse(levelIdList[levelIdList.Count - 1]);
                    }
                    else
                    {
                        return int.Parse(levelIdList[i - 1]);
                    }
                }
            }
        }
        Debug.Log("没有读取到当前文件对应的ID:"+curID);
        return levelId;
    }

    /// <summary>
    /// 删除关卡信息
    /// </summary>
    /// <param name="type"></param>
    /// <param name="curId"></param>
    /// <param name="isTestData"></param>
    /// <returns></returns>
    public int DeleteLevelInfo (LevelType type,int curId,bool isTestData)
    {
        string Path = string.Empty;
        if (isTestData)
        {
            Path = UnityEngine.Application.dataPath + "/LevelEditor/LevelData/Test/" + type.ToString() + "/" + curId.ToString() + ".json";
        }
        else
        {
            Path = UnityEngine.Application.dataPath + "/LevelEditor/LevelData/OfficialTest/" + type.ToString() + "/" + curId.ToString() + ".json";
        }
        int nextId = 0;
        //如果该路径存在
        if (File.Exists(Path))
        {
            // The following ID is read before the file is deleted; if curId is the only level, the
            // wraparound returns curId itself, the ID just deleted. Returns 0 when no such file
            // exists.
            nextId = GetAllowLeveId(type, true, curId,isTestData);
            File.Delete(Path);
        }
        else
        {
            Debug.Log("不存在这个路劲" + Path);
        }
     
        return nextId;
    }

    /// <summary>
    /// 通过XML文件里面某个节点的属性值获取属性值
    /// </summary>
    /// <returns></returns>
    public string LoadXmlFile(string attribute,string attributeValue,string outString)
    {
        //创建XML对象
        XmlDocument doc = new XmlDocument();
        // With no resolver, external DTDs or entities referenced by the XML are not fetched.
        doc.XmlResolver = null;
        //加载XMl文档
        doc.Load(UnityEngine.Application.dataPath + "/LevelEditor/PropsData/ball.xml");
        //获取Root下的所有节点
        XmlNodeList roles = doc.SelectSingleNode("Root").ChildNodes;
        string groupID = string.Empty;
        // Files are searched in the order ball, background, border; the first element whose
        // attribute equals attributeValue and that carries outString wins. Each child of Root is
        // cast to XmlElement, so any other node kind there throws.
        foreach (XmlElement role in roles)
        {
            if (role.GetAttribute(attribute)== attributeValue)
            {
                if (role.HasAttribute(outString))
                {
                    return role.GetAttribute(outString);
                }
            }
        }
        doc.Load(UnityEngine.Application.dataPath + "/LevelEditor/PropsData/background.xml");
        roles = doc.SelectSingleNode("Root").ChildNodes;
        foreach (XmlElement role in roles)
        {
            if (role.GetAttribute(attribute) == attributeValue)
            {
                if (role.HasAttribute(outString))
                {
                    return role.GetAttribute(outString);
                }
            }
        }
        doc.Load(UnityEngine.Application.dataPath + "/LevelEditor/PropsData/border.xml");
        roles = doc.SelectSingleNode("Root").ChildNodes;
        // Only in the last file does a match without outString log an error; an empty string is
        // returned when no file has a match.
        foreach (XmlElement role in roles)
        {
            if (role.GetAttribute(attribute) == attributeValue)
            {
                if (role.HasAttribute(outString))
                {
                    return role.GetAttribute(outString);
                }
                else
                {
                    Debug.LogError("并不能通过"+attribute+"读取到"+outString+"字段");
                }
            }
        }
        return groupID;
    }

    /// <summary>
    /// 对道具配置信息的初始化
    /// </summary>
    public void InitAllPropsInfo()
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(UnityEngine.Application.dataPath + "/LevelEditor/PropsData/ball.xml");
        XmlNodeList roles = doc.SelectSingleNode("Root").ChildNodes;
        // All caches are created before the loops because SetPropsImage, called for each entry,
        // would otherwise find a null cache and call back into this method.
        allPropsList = new Dictionary<string, string>();
        ballTypeImageList = new List<Texture>();
        bgTypeImageList = new List<Texture>();
        borderTypeImageList = new List<Texture>();
        ballTypeIdList = new List<string>();
        bgTypeIdList = new List<string>();
        borderTypeIdList = new List<string>();
        allPropsImage = new Dictionary<string, Texture>();
        foreach (XmlElement role in roles)
        {
            // Add throws on a repeated ID, including one repeated across the three files, and
            // int.Parse below throws on a non-numeric ID.
            allPropsList.Add(role.GetAttribute("ID"), role.GetAttribute("iconid"));
            ballTypeIdList.Add(role.GetAttribute("ID"));
            // The first SetPropsImage call misses the cache and loads the PNG; storing it under
            // the icon ID lets the second call return that same object, so the type list and
            // allPropsImage share textures, which GetPropsID(Texture) depends on. A missing PNG
            // stores null, and the second call tries the disk again.
            allPropsImage[role.GetAttribute("iconid")] = SetPropsImage(int.Parse(role.GetAttribute("ID")));
            ballTypeImageList.Add(SetPropsImage(int.Parse(role.GetAttribute("ID"))));
        }
       
        // The same document is reused: Load replaces its content with the next file.
        doc.Load(UnityEngine.Application.dataPath + "/LevelEditor/PropsData/background.xml");
        roles = doc.SelectSingleNode("Root").ChildNodes;
        foreach (XmlElement role in roles)
        {
            allPropsList.Add(role.GetAttribute("ID"), role.GetAttribute("iconid"));
            bgTypeIdList.Add(role.GetAttribute("ID"));
            allPropsImage[role.GetAttribute("iconid")] = SetPropsImage(int.Parse(role.GetAttribute("ID")));
            bgTypeImageList.Add(SetPropsImage(int.Parse(role.GetAttribute("ID"))));
        }
        doc.Load(UnityEngine.Application.dataPath + "/LevelEditor/PropsData/border.xml");
        roles = doc.SelectSingleNode("Root").ChildNodes;
        foreach (XmlElement role in roles)
        {
            allPropsList.Add(role.GetAttribute("ID"), role.GetAttribute("iconid"));
            borderTypeIdList.Add(role.GetAttribute("ID"));
            allPropsImage[role.GetAttribute("iconid")] = SetPropsImage(int.Parse(role.GetAttribute("ID")));
            borderTypeImageList.Add(SetPropsImage(int.Parse(role.GetAttribute("ID"))));
        }
        Debug.Log("道具信息表初始化完成");
    }

    public void RefreshData()
    {
        // Every cache is rebuilt and every texture reloaded, so textures handed out before the
        // refresh no longer match in GetPropsID(Texture).
        allPropsList = null;
        InitAllPropsInfo();
    }
}
