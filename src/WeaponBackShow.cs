/*
 * Shows a body's two unheld weapons on its back. Start subscribes WepChanged to the body's
 * weapon-changed event and calls it once. Each call fills the two sprites from the slots other
 * than currentWeapon.
 */
using UnityEngine;

public class WeaponBackShow : MonoBehaviour
{
    BodyScript body;
    public SpriteRenderer sprite1;
    public SpriteRenderer sprite2;

    /// <summary>
    /// When false, Start clears both back sprites and WepChanged does nothing.
    /// </summary>
    public bool active;

    void Start()
    {
        body = GetComponent<BodyScript>();
        body.OnWeaponChanged.AddListener(WepChanged);

        if (!active)
        {
            sprite1.sprite = null;
            sprite2.sprite = null;
        }

        WepChanged();
    }

    public void WepChanged()
    {
        if (!active)
            return;

        //show weps at back
        switch (body.currentWeapon)
        {
            // Any other currentWeapon value leaves the sprites as they were.
            default:
                break;

            // sprite1 always gets the lower unheld slot and sprite2 the higher one; an empty slot
            // clears its sprite.
            case 0: //pistol

                if (body.weapons[1])
                    sprite1.sprite = body.weapons[1].sprite;
                else
                    sprite1.sprite = null;

                if (body.weapons[2])
                    sprite2.sprite = body.weapons[2].sprite;
                else
                    sprite2.sprite = null;
                break;

            case 1: //machinegun

                if (body.weapons[0])
                    sprite1.sprite = body.weapons[0].sprite;
                else
                    sprite1.sprite = null;

                if (body.weapons[2])
                    sprite2.sprite = body.weapons[2].sprite;
                else
                    sprite2.sprite = null;
                break;

            case 2: //powerhouse

                if (body.weapons[0])
                    sprite1.sprite = body.weapons[0].sprite;
                else
                    sprite1.sprite = null;

                if (body.weapons[1])
                    sprite2.sprite = body.weapons[1].sprite;
                else
                    sprite2.sprite = null;
                break;

        }
    }
}
