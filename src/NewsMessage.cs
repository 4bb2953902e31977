/*
 * Lays out one news entry card: fills its text, alternates the background color, applies optional
 * font scale and alignment, and then sizes the background to fit the description.
 */
using UnityEngine;
using System;

public class NewsMessage : MonoBehaviour
{
    public UISprite background;
    public GameObject titleParent;
    public UILabel title;
    public UILabel description;
    public UILabel timeStamp;

    public float minHeight = 350.0f;

    public Color color1 = Color.white;
    public Color color2 = Color.grey;

    public void LayoutForNewsEntry(NewsEntry entry, bool isEven)
    {
        title.text = entry.title;
        description.text = entry.description;
        background.color = isEven ? color1 : color2;


        DateTime timestampDate;
        // A timestamp that does not parse hides the label instead of showing raw text.
        if (DateTime.TryParse(entry.timestamp, out timestampDate))
        {
            timeStamp.text = timestampDate.ToShortDateString();
        }
        else
        {
            timeStamp.enabled = false;
        }

        // A fontSize of zero or less keeps the description's current scale.
        if (entry.fontSize > 0)
        {
            description.transform.localScale =
                new Vector3((float)entry.fontSize, (float)entry.fontSize, 1.0f);
        }

        if (string.IsNullOrEmpty(entry.align) == false)
        {
            // Alignment is case-insensitive; left or right puts the description 60 units inside
            // that edge of the background, so an 800-wide background gives x -340 or 340, and any
            // other value leaves the position as it is.
            if (string.Equals(entry.align.ToLower(), "left"))
            {
                Vector3 newDescriptionPos = description.transform.localPosition;
                newDescriptionPos.x = -(background.transform.localScale.x * 0.5f) + 60.0f;
                description.transform.localPosition = newDescriptionPos;
                description.pivot = UIWidget.Pivot.Left;


            }
            else if (string.Equals(entry.align.ToLower(), "right"))
            {
                Vector3 newDescriptionPos = description.transform.localPosition;
                newDescriptionPos.x = (background.transform.localScale.x * 0.5f) - 60.0f;
                description.transform.localPosition = newDescriptionPos;
                description.pivot = UIWidget.Pivot.Right;
            }
        }


        // Resize the background textArea to fit the body of the message
        float bodyHeight = description.relativeSize.y * description.transform.localScale.y;
        // Measured after the text, scale and alignment are set; with a 100-high body the card gets
        // the 350 minimum, putting the title at 185 and the timestamp at -145.
        float backgroundSize = Mathf.Max(bodyHeight + 200.0f, minHeight);

        float halfHeight = backgroundSize * 0.5f;

        Vector3 newSize = background.transform.localScale;
        newSize.y = backgroundSize;
        background.transform.localScale = newSize;

        RepositionObj(titleParent, halfHeight + 10.0f);
        RepositionObj(timeStamp.gameObject, -halfHeight + 30.0f);
    }

    private void RepositionObj(GameObject obj, float newY)
    {
        Vector3 newPos = obj.transform.localPosition;
        newPos.y = newY;

        obj.transform.localPosition = newPos;
    }
}
