/*
 * Picks the head sprite each frame from the body's state. A special sprite wins while its timer
 * runs, then blinking for a conscious, healthy, oxygenated body, then a priority chain where the
 * first matching condition sets the face. The AI branch adds fight and alert faces. The other
 * branch instead treats tinnitus above 0.15 as unconscious. About one body in ten keeps
 * half-closed eyes where others would show deadFace.
 */
using UnityEngine;

public class FacialExpression : MonoBehaviour
{
    public float specialSpriteTime;
    public Sprite normalFace;
    public Sprite worriedFace;
    public Sprite deadFace;
    public Sprite halfClosedFace;
    public Sprite sadFace;
    public Sprite alertFace;
    public Sprite fightFace;
    public Sprite specialSprite;
    private BodyScript body;
    
    public SpriteRenderer head;
    public AIScript ai;

    private bool dontCloseOnDeath;

    float blinkTime = 2f;
    void Start()
    {
        body = GetComponent<BodyScript>();
        // Chosen once at Start with about a 10% chance, and fixed for the body's lifetime.
        dontCloseOnDeath = Random.Range(0f, 1f) < 0.1f;
    }

    void Update()
    {   
        // The special timer counts down before the deHeaded check, so it still runs out on a
        // headless body. A headless body keeps whatever sprite it last had.
        specialSpriteTime -= Time.deltaTime;

        if(body.deHeaded){
            return;
        }

        blinkTime -= Time.deltaTime;
        if(blinkTime < 0){
            // Each blink cycle lasts 1.5 to 5 seconds, and its last 0.15 seconds form the blink
            // window checked below.
            blinkTime = Random.Range(1.5f, 5f);
        }

        if(specialSpriteTime > 0){
            head.sprite = specialSprite;
        }else{
            // If the conscious-and-healthy test passes but the tinnitus test below fails, no
            // sprite is set and the previous one stays.
            if((body.IsConsc() && (body.health > body.dyingStateTreshold) && (blinkTime < 0.15f)) && body.oxygen > 15){
                if(!body.isPlayer || PlayerScript.player.tinnitusAmount <= 0.2f){
                    // As blinkTime falls from 0.15 to 0, the face goes half-closed from 0.15 to
                    // 0.12, closed (deadFace) from 0.12 to 0.03, then half-closed again.
                    if(blinkTime < 0.03f){
                        head.sprite = halfClosedFace;
                    }else if(blinkTime < 0.12f){
                        head.sprite = deadFace;
                    }else if(blinkTime < 0.15f){
                        head.sprite = halfClosedFace;
                    }
                }
            }else{
                // The order sets priority. For example, a reloading AI that saw an enemy under 5
                // seconds ago shows worriedFace, not fightFace, because the reload check comes
                // first.
                if(ai){
                    if(!body.IsConsc() || body.oxygen < 15){
                        if(!dontCloseOnDeath){
                            head.sprite = deadFace;
                        }else{
                            head.sprite = halfClosedFace;
                        }
                    }else if((body.health < body.dyingStateTreshold) || body.shockTime > 1.4f){
                        head.sprite = sadFace;
                    }else if((body.controlState != BodyScript.RagdollState.FullControl && body.rb.velocity.magnitude > 5f) || body.isInWater || body.temporarySlowdown > 0.1f || body.oxygen < 22f){
                        head.sprite = halfClosedFace;
                    }else if((body.weapon.isReloading) || body.stamina < body.maxHealth*0.5f){
                        head.sprite = worriedFace;
                    }else if(ai.timeSinceLastSeen < 5f){
                        head.sprite = fightFace;
                    }else if(ai.alerted){
                        head.sprite = alertFace;
                    }else{
                        head.sprite = normalFace;
                    }
                }
                else{

                    // Bodies without an AIScript reference show the closed face whenever player
                    // tinnitus is above 0.15, even while conscious.
                    if(!body.IsConsc() || body.oxygen < 15 || PlayerScript.player.tinnitusAmount > 0.15f){
                        if(!dontCloseOnDeath){
                            head.sprite = deadFace;
                        }else{
                            head.sprite = halfClosedFace;
                        }
                    
                    }else if((body.health < body.dyingStateTreshold) || body.shockTime > 1.4f){
                        head.sprite = sadFace;
                    }else if((body.controlState != BodyScript.RagdollState.FullControl && body.rb.velocity.magnitude > 5f) || body.isInWater || body.temporarySlowdown > 0.1f || body.oxygen < 22f){
                        head.sprite = halfClosedFace;
                    }else if((body.weapon.isReloading) || body.stamina < body.maxHealth*0.5f){
                        head.sprite = worriedFace;
                    }else{
                        head.sprite = normalFace;
                    }
                }
            }
        }
    }

}
