/*
 * Swaps a child label's colour to a highlight colour while the pointer is over this object, and
 * restores the colour read at start when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class EmHoverTextColor : MonoBehaviour, IPointerEnterHandler,
IPointerExitHandler
{
    [SerializeField]
    private Color m_highLightColor = Color.white;
    private Color m_oldColor = Color.white;
    private Text m_Text;
    void Start()
    {
        // If no Text exists on this object or its children, m_Text stays null and both pointer
        // handlers do nothing.
        if (transform.GetComponentInChildren<Text>() != null)
        {
            m_Text = transform.GetComponentInChildren<Text>();
            m_oldColor = m_Text.color;
        }

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (m_Text)
        {
            m_Text.color = m_highLightColor;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (m_Text)
        {
            m_Text.color = m_oldColor;
        }
    }
}
