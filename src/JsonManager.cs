/*
 * Saves objects as JSON files with LitJson and loads them back as a requested type, through one
 * lazily created shared instance. Loading rewrites a few fixed text patterns in old level data
 * before mapping, so those files still fit the current fields. Loading appends ".json" to the
 * given path, while saving uses the path exactly as passed.
 */
using UnityEngine;
using System.IO;
using System.Text;
using LitJson;
/// <summary>
/// 数据保存管理类（原 XmlManager）
/// </summary>
public class JsonManager
{

    private static JsonManager _instance;
    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public static JsonManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new JsonManager();
                return _instance;
            }
            return _instance;
        }
    }

    public void SaveJasonWithPre(string filePath, object O)
    {
        var fileInfo = new FileInfo(filePath);

        string jsonText = LitJson.JsonMapper.ToJson(O);
        
        // An existing file is overwritten as UTF-8 without a byte order mark; a new file gets the
        // same text plus a trailing line break from WriteLine.
        if (fileInfo.Exists)
        {
            File.WriteAllText(filePath, jsonText, new UTF8Encoding(false));
        }
        else
        {
            StreamWriter strWriter = fileInfo.CreateText();
            strWriter.WriteLine(jsonText);
            strWriter.Close();
            strWriter.Dispose();
        }
    }

    public T ReadJsonWithPre<T>(string filePath)
    {
        T LevelInfo = default(T);

        // A missing file is only logged and yields default(T), which is null for class types, so
        // callers must check the result.
        if(!File.Exists(filePath + ".json"))
        {
            Debug.Log("关卡数据不存在，关卡iD：" + filePath);
            return LevelInfo;
        }


        FileStream fs = new FileStream(filePath + ".json", FileMode.Open, FileAccess.Read);
        fs.Seek(0, SeekOrigin.Begin);
        byte[] byteStr = new byte[fs.Length];

        fs.Read(byteStr, 0, (int)fs.Length);

        fs.Close();
        fs.Dispose();
        fs = null;
        string strJson = System.Text.Encoding.GetEncoding("utf-8").GetString(byteStr);
        
        // bug兼容，兼容之前的bug关卡数据
        try
        {
            Debug.Log(strJson);
            // For each pattern, the variant ending in a comma is replaced first; replacing the
            // shorter one first would leave that comma behind and produce invalid JSON.
            if (strJson.Contains("levelAreaAnimal\": [\r\n    [ 1, 1 ],\r\n    [ 1, 1 ]"))
            {
                strJson = strJson.Replace("levelAreaAnimal\": [\r\n    [ 1, 1 ],\r\n    [ 1, 1 ],", "levelAreaAnimal\":[");
                strJson = strJson.Replace("levelAreaAnimal\": [\r\n    [ 1, 1 ],\r\n    [ 1, 1 ]", "levelAreaAnimal\":[");
            }

            if (strJson.Contains("levelAreaAnimal\":[[1100000,1,1],[1100000,1,1]"))
            {
                strJson = strJson.Replace("levelAreaAnimal\":[[1100000,1,1],[1100000,1,1],", "levelAreaAnimal\":[");
                strJson = strJson.Replace("levelAreaAnimal\":[[1100000,1,1],[1100000,1,1]", "levelAreaAnimal\":[");
            }

            // A portal list made entirely of empty arrays is collapsed to an empty list.
            string levelPortal = "\"levelPortal\":[[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[],[]]";
            if (strJson.Contains(levelPortal))
            {
                strJson = strJson.Replace(levelPortal, "\"levelPortal\":[]");
            }

            LevelInfo = LitJson.JsonMapper.ToObject<T>(strJson);
            return LevelInfo;

        }
        catch(System.Exception)
        {
            throw;
        }
    }
}
