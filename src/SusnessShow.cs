/*
 * Draws a two-sprite suspicion bar over an AI-controlled body. Start removes the component if
 * there is no AIScript. Otherwise it creates an outer bar sprite and an inner bar parented to it,
 * both fully transparent and placed in the Foreground layer at orders 100 and 101. Update places
 * the bar one unit above the first limb and eases curSusness toward the AI's susness, using it for
 * alpha and for the inner bar's width. The bar objects are not children of this object, so
 * OnDestroy removes them explicitly.
 */
using UnityEngine;

public class SusnessShow : MonoBehaviour
{
    BodyScript body;
    AIScript ai;

    SpriteRenderer squareOut;
    SpriteRenderer squareIn;

    float curSusness;
    void Start()
    {
        ai = GetComponent<AIScript>();
        if(!ai)
        {
            Destroy(this);
            return;
        }
        body = GetComponentInChildren<BodyScript>();


        GameObject empty = new GameObject("SusBar", typeof(SpriteRenderer));
        squareOut = empty.GetComponent<SpriteRenderer>();

        squareOut.sprite = Resources.Load<Sprite>("Spawnables/susBar");
        // Starts transparent, so nothing shows until suspicion rises.
        squareOut.color = new Color(1, 1, 1, 0);
        squareOut.transform.position = body.transform.position;
        squareOut.sortingLayerName = "Foreground";
        squareOut.sortingOrder = 100;

        empty = new GameObject("SusBarInner", typeof(SpriteRenderer));
        squareIn = empty.GetComponent<SpriteRenderer>();

        squareIn.sprite = Resources.Load<Sprite>("Spawnables/susBar");
        squareIn.color = new Color(1, 1, 1, 0);
        // With the inner bar parented to the outer one, Update only needs to position the outer
        // bar.
        squareIn.transform.SetParent(squareOut.transform);
        squareIn.transform.localPosition = Vector2.zero;
        squareIn.sortingLayerName = "Foreground";
        squareIn.sortingOrder = 101;

        curSusness = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (ai.susness > 0 && ai.body.isAlive)
        {
            if (ai.susness < 1)
            {
                curSusness = Mathf.Lerp(curSusness, ai.susness, 12 * Time.deltaTime);
                squareOut.transform.position = body.limbs[0].transform.position + Vector3.up;
                squareOut.color = new Color(1, 1, 1, curSusness * 0.6f);
                squareIn.color = new Color(1, 1, 1, curSusness);
                // The width follows the eased value. For example, at 0.5 the inner bar is half
                // width with alpha 0.5, and the outer bar has alpha 0.3.
                squareIn.transform.localScale = new Vector2(curSusness, 1);
            }
            else
            {
                // Once susness reaches 1, the bar is drawn full width and fades out at a rate of 7
                // per second.
                curSusness = Mathf.Lerp(curSusness, 0, 7 * Time.deltaTime);
                squareOut.transform.position = body.limbs[0].transform.position + Vector3.up;
                squareOut.color = new Color(1, 1, 1, curSusness * 0.6f);
                squareIn.color = new Color(1, 1, 1, curSusness);
                squareIn.transform.localScale = new Vector2(1, 1);
            }
        }
        else
        {
            // Hidden at zero susness or after death. curSusness is not reset here, so the fade
            // resumes from its last value.
            squareOut.color = new Color32(0, 0, 0, 0);
            squareIn.color = new Color32(0, 0, 0, 0);
        }
    }


    void OnDestroy()
    {
        // Each bar is checked first because it may already be destroyed by the time this runs.
        if (squareIn)
        {
            Destroy(squareIn.gameObject);
        }
        if (squareOut)
        {
            Destroy(squareOut.gameObject);
        }
    }

}
