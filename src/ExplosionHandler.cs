/*
 * CreateExplosion applies one explosion at pos in fixed passes: it pushes and damages rigidbodies
 * in range that no Ground collider shields, spawns fire on nearby ground, shakes the camera and
 * adds tinnitus, plays the sound, adds wall and floor cracks, and alerts non-player AI within 45
 * units. A body with several limb colliders is damaged only once, through the hitBodies list.
 * explosionObj is excluded from the blocking and fire checks so the exploding object's own
 * collider neither shields targets nor catches fire.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplosionHandler : MonoBehaviour
{
    public static void CreateExplosion(GameObject explosionObj, Vector2 pos, float range, float force, float damage, int fireAmount, AudioClip sound){
        // This query is not filtered by layer, so each limb of a ragdoll shows up as its own
        // collider.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(pos, range);

        List<BodyScript> hitBodies = new List<BodyScript>();

        foreach(Collider2D coll in colliders){
            Rigidbody2D rb;

            if(coll.TryGetComponent(out rb)){
                // The line runs to the collider's transform position, not its closest point. A
                // Ground hit on the exploding object or on the target itself does not count as
                // cover.
                RaycastHit2D[] seeThroughCheck = Physics2D.LinecastAll(pos, coll.transform.position, LayerMask.GetMask("Ground"));

                bool blocked = false;
                foreach(RaycastHit2D checker in seeThroughCheck){
                    if(checker.collider.gameObject != explosionObj && checker.collider.gameObject != rb.gameObject){
                        blocked = true;
                        print(checker.collider.gameObject.name);
                        break;
                    }
                    
                }

                    if(!blocked){
                        // The impulse is multiplied by mass, so every body gets the same speed
                        // change. With force 10, a body of mass 2 receives impulse 20 and gains 10
                        // units of velocity away from pos.
                        Vector3 dif = rb.transform.position - (Vector3)pos; // find direction vector
                        dif.z = 0; // cannot normalize with a z value
                        dif = dif.normalized;
                        rb.AddForce(dif * force * rb.mass, ForceMode2D.Impulse);
                        
                        rb.AddTorque(Random.Range(-force, force), ForceMode2D.Impulse);

                    LimbScript limb;
                    // Damage shit

                    if(rb.TryGetComponent(out limb)){
                        if(!hitBodies.Contains(limb.body)){

                            // Fire-immune bodies take a fifth of the damage, for example 50
                            // becomes 10, but the damage number below still shows the full value.
                            if(limb.body.fireImmune){
                                limb.body.health -= (damage*0.2f);
                            }else{
                                limb.body.health -= damage;
                            }

                            GameManager.main.DamageNumber(limb.body.transform.position, damage, limb.body);

                            limb.body.Damaged();

                            // Limb dismember damage builds up only for dead bodies or non-player
                            // bodies without fullHealthOnSwap. Each limb gets damage times a
                            // random value between -1 and 1, so its total can go up or down.
                            if(!limb.body.fullHealthOnSwap){
                                if(!limb.body.isAlive || !limb.body.isPlayer){

                                    foreach(LimbScript limbScr in limb.body.limbs){
                                        if(limbScr.passer && limbScr.passer.relevantDismember){
                                            limbScr.passer.relevantDismember.currentDamage += damage*Random.Range(-1f, 1f);
                                        }
                                    }
                                }
                            }

                            //Instantiate smoke shit
                            if(limb.body.limbs.Count > 8){

                                GameObject particles = Instantiate(Resources.Load<GameObject>("Spawnables/SmokeBodyExplosion"), limb.body.limbs[8].transform);
                                particles.transform.localPosition = Vector3.zero;
                                Destroy(particles, 5); 
                            }

                            // The body is recorded only after all its effects are applied. Its
                            // other limb colliders later in the loop still get pushed, but they
                            // skip damage and smoke.
                            hitBodies.Add(limb.body);
                        }
                    }else{

                        BodyScript body;

                        // A hit on the body's own collider also saves the current velocity as
                        // lastMoveDir and switches to half control before damage. Unlike the limb
                        // path, every limb is spun, and no fullHealthOnSwap check gates dismember
                        // damage.
                        if(rb.TryGetComponent(out body)){
                            if(!hitBodies.Contains(body)){
                                body.lastMoveDir = body.rb.velocity;
                                body.EnterHalfControl();

                                if(body.fireImmune){
                                    body.health -= (damage*0.2f);
                                }else{
                                    body.health -= damage;
                                }

                                GameManager.main.DamageNumber(body.transform.position, damage, body);

                                body.Damaged();

                                hitBodies.Add(body);
                                foreach(LimbScript limbScr in body.limbs){
                                    limbScr.rb.AddTorque(Random.Range(-force, force), ForceMode2D.Impulse);

                                    if(!limbScr.body.isAlive || !limbScr.body.isPlayer){
                                        if(limbScr.passer && limbScr.passer.relevantDismember){
                                            limbScr.passer.relevantDismember.currentDamage += damage*Random.Range(-1f, 1f);
                                        }
                                    }
                                }
                                
                                if(body.limbs.Count > 8){

                                    GameObject particles = Instantiate(Resources.Load<GameObject>("Spawnables/SmokeBodyExplosion"), body.limbs[8].transform);
                                    particles.transform.localPosition = Vector3.zero;
                                    Destroy(particles, 5); 
                                }
                            }
                            
                        }else{
                            CrateScript crate;

                            // Crates take the full damage with no fire-immunity reduction.
                            if(rb.TryGetComponent(out crate)){
                                crate.Damage(damage);
                            }
                        }
                    }
                    }
            }
        }

        try{
            // Fire rays are spread evenly around the circle, each with up to 20 degrees of random
            // jitter. With fireAmount 4 the base angles are 0, 90, 180 and 270. With fireAmount 0
            // the loop never runs, so the division is never reached.
            for (int i = 0; i < fireAmount; i++)
            {
                Vector2 dir = Quaternion.AngleAxis(i*360f/fireAmount + Random.Range(-20f, 20f), Vector3.forward) * Vector2.right;
                RaycastHit2D[] firePlaceCheck = Physics2D.RaycastAll(pos, dir, range, LayerMask.GetMask("Ground"));
                
                foreach(RaycastHit2D firePlaceChecker in firePlaceCheck){
                    if(firePlaceChecker.collider.gameObject != explosionObj){
                        // Fire goes at the first Ground hit in the returned array that is not the
                        // exploding object. It is parented to that collider so it moves with the
                        // surface.
                        GameObject newFireParticle = Instantiate(Resources.Load<GameObject>("Spawnables/FireParticle"), firePlaceChecker.point, Quaternion.identity);
                        newFireParticle.transform.SetParent(firePlaceChecker.transform);
                        break;
                    }
                }
            }
        }catch{
            // This logs at Error level, so ErrorDetector's handler will open its popup for it.
            Debug.LogError("Something went wrong with fire spawning.");
        }

        

        // Shake Cam
        if (CameraFollow.cam)
        {
            // The camera roll and the music intensity increase apply only when pos is within 15
            // units of the camera by DistanceFromCam. Tinnitus below uses the player's distance
            // instead.
            if (CameraFollow.cam.DistanceFromCam(pos) < 15)
            {
                CameraFollow.cam.AddRot(Random.Range(-10f, 10f));
                if (NewMusicManager.main)
                {
                    NewMusicManager.main.intensity += 0.25f;
                }
            }
            // Tinnitus grows as the player gets closer, 15 minus the distance; beyond 15 units
            // nothing is added.
            PlayerScript.player.actTin += Mathf.Max(0, 15f - Vector2.Distance(PlayerScript.player.bodyScript.transform.position, pos));
        }

        Sound.Play(sound, pos, false, true, null, 1f, 1f);

        
        // Backdrop crack and floor crack
        {
            // Every wall collider is checked, and null entries are skipped. One overlap is enough
            // to place a background crack with a random rotation and flip.
            bool insideWall = false;
            foreach (BoxCollider2D g in GameManager.wallColls)
            {
                if (g)
                {
                    if (g.OverlapPoint(pos))
                    {
                        insideWall = true;
                    }
                }
            }
            
            if (insideWall)
            {
                GameObject crack = (GameObject)Instantiate(Resources.Load("Spawnables/BackgroundCrack"), pos, Quaternion.Euler(0, 0, Random.Range(0f, 360f)));

                crack.GetComponent<SpriteRenderer>().flipX = Random.Range(0f, 1f) > 0.5f;
                crack.GetComponent<SpriteRenderer>().flipY = Random.Range(0f, 1f) > 0.5f;
            }

            foreach (RaycastHit2D hit in Physics2D.RaycastAll(pos, Vector2.down, 10, LayerMask.GetMask("Ground")))
            {
                // Hits on colliders with a rigidbody are skipped, so the floor crack lands on
                // static ground within 10 units below pos, at the first such hit in the returned
                // array.
                if (!hit.rigidbody)
                {
                    GameObject newCrack = (GameObject)Instantiate(Resources.Load("Spawnables/FloorCrack"), hit.point, Quaternion.identity);
                    newCrack.GetComponent<SpriteRenderer>().flipX = Random.Range(0f, 1f) > 0.5f;
                    break;
                }
            }
        }
            

        // Alert Enemies
        {
            // Only Default-layer colliders within 45 units are checked. Non-player bodies are
            // alerted through the AIScript on their parent transform, so those bodies need a
            // parent.
            Collider2D[] detected = Physics2D.OverlapCircleAll(pos, 45f, LayerMask.GetMask("Default"));
            foreach (Collider2D target in detected)
            {
                BodyScript body;
                if(target.TryGetComponent(out body))
                {
                    if (!body.isPlayer)
                    {
                        AIScript ai;
                        if (body.transform.parent.TryGetComponent(out ai))
                        {
                            
                            ai.alerted = true;

                            // Only AIs closer than 12 units get their targetX moved to the blast's
                            // x position. Every alerted AI is told to look at pos.
                            if(Vector2.Distance(body.transform.position, pos) < 12){
                                ai.targetX = pos.x;
                            }

                            ai.CustomLook(pos, 6.5f);
                        }
                    }
                }
            }
        }
    }
}
