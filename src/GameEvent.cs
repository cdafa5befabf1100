/*
 * Builds and runs an event window. addResult stores each ending's condition state, reaction and
 * effects, and adds a text line for it, black when met and red when not. onEnter must set the
 * target player before a click has any effect. onEndingTextClicked then takes the first met ending
 * in the order they were added, applies its effect ids to the player's attributes, and then
 * triggers its reaction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window of a running event: image, title, text, author and its endings. Clicking the ending
/// group applies the first ending whose conditions are met: its effects, then its reaction.
/// </summary>
public class GameEvent : MonoBehaviour
{
    private class Result
    {
        public bool conditionMet;
        public int reactionId;
        public List<int> effectIds;
    }

    public GameObject uiMainGroup;
    public GameObject uiEndingGroup;
    public Image uiImage;
    public Text uiTitle;
    public Text uiText;
    public Text uiAuthor;
    public Text prefabEndingText;

    /// <summary>
    /// Kept in the same order as the ending texts under uiEndingGroup, so the first met result
    /// matches the first black line.
    /// </summary>
    private List<Result> m_results = new List<Result>();
    private Player m_target;
    private TBL_Event m_data;

    public TBL_Event data { get { return m_data; } set { m_data = value; } }
    public Sprite mainImage { set { uiImage.sprite = value; } }
    public string mainTitle { set { uiTitle.text = value; } }
    public string mainText { set { uiText.text = value; } }
    public string Author { set { uiAuthor.text = value; } }

    public void addResult(bool conditionMet, string endName, string endText, string conditionText, int reactionId, List<int> effectIds)
    {
        Result r = new Result();
        r.conditionMet = conditionMet;
        r.reactionId = reactionId;
        r.effectIds = effectIds;
        m_results.Add(r);

        Text t = Instantiate(prefabEndingText);
        t.transform.SetParent(uiEndingGroup.transform, false);
        // Example: name "Rest", text "Sleep" and condition "Tired" show as "Rest: Sleep (Tired)".
        t.text = endName + ": " + endText + " (" + conditionText + ")";
        t.color = conditionMet ? Color.black : Color.red;
        t.gameObject.SetActive(true);
    }

    public void onEnter(Player target)
    {
        m_target = target;
        uiMainGroup.SetActive(true);
        uiEndingGroup.SetActive(true);
    }

    public void onEndingTextClicked()
    {
        Result r = m_results.Find(x => x.conditionMet);
        // Nothing happens when no ending's condition is met or when onEnter has not set a target.
        if (r == null || m_target == null)
            return;
        m_target.AttributeRevise(r.effectIds);
        m_target.reaction(r.reactionId);
    }
}
