/*
 * Shows an enlarged copy of a stat control beside a comparison value, reached through a static
 * instance set in Start. Open tints the center, writes the value, stretches the copy to fill the
 * stats panel and unhides by scale. Close hides by scale zero and destroys the copies.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WorldStatsPopup : MonoBehaviour {

    #region Variables
    static WorldStatsPopup sharedInstance;
    public static WorldStatsPopup GetInstance() { return sharedInstance; }

    Transform mainPanel;
    Transform statsPanel;
    #endregion

    #region Private
    void Start() {
        sharedInstance = this;

        mainPanel = this.transform.Find("MainPanel");
        statsPanel = mainPanel.Find("SmartPanel").Find("StatsPanel");
        // The popup starts hidden, with any existing children of the stats panel destroyed.
        Close();
    }
    #endregion

    #region Public methods
    public void Open(int worldIndex, Transform panel, Color color, string globalValue)
    {
        mainPanel.Find("SmartPanel").Find("Center").GetComponent<Image>().color = color;

        mainPanel.Find("SmartPanel").Find("Value").GetComponent<Text>().text = globalValue;

        panel.SetParent(statsPanel);
        panel.localScale = Vector3.one;
        RectTransform rectTransform = panel.GetComponent<RectTransform>();
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;

        mainPanel.localScale = Vector3.one;
    }

    public void Close()
    {
        mainPanel.localScale = Vector3.zero;

        for (int i = 0; i < statsPanel.childCount; ++i)
        {
            // Destroy takes effect after the frame, so childCount stays fixed and indexing by i
            // reaches every child.
            Destroy(statsPanel.GetChild(i).gameObject);
        }
    }
    #endregion
}
