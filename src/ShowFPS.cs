/*
 * Counts frames in Update and, once a second through InvokeRepeating, moves that count into the
 * shown rate and resets it, while OnGUI draws the rate in black 40-point text; Update also tracks
 * the longest frame time.
 */
using UnityEngine;

/// <summary>
/// 帧率显示
/// </summary>
public class ShowFPS : MonoBehaviour
{
    GUIStyle m_Style;
    // Use this for initialization
    void Start()
    {
        m_Style = new GUIStyle();
        m_Style.normal.textColor = Color.black;
        m_Style.fontSize = 40;
        InvokeRepeating("UpdateFPS", 1f, 1f);
    }
    int m_Count;
    int m_FPS;
    float m_MaxTime;
    int m_MinFPS;
    // Update is called once per frame
    void Update()
    {
        m_Count++;
        if (m_MaxTime < Time.deltaTime)
        {
            m_MaxTime = Time.deltaTime;
        }
    }
    void OnGUI()
    {
        GUI.Label(new Rect(10, 120, 1000, 40), "平均帧率:" + m_FPS.ToString(), m_Style);
    }
    void UpdateFPS()
    {
        m_FPS = m_Count;
        m_Count = 0;
        // A worst frame of 0.05 s in the last second gives a minimum rate of 20; m_MaxTime is then
        // reset so the next second is measured from scratch.
        m_MinFPS = Mathf.RoundToInt(1 / m_MaxTime);
        m_MaxTime = 0;
    }
}
