/*
 * Controls the player ball. Start picks a skin from the saved BRONZE, SILVER and GOLDEN flags,
 * caches the sound controller, particle prefab, layer masks and the parent MonolithController, and
 * gives the "holetarget" object a box collider on the FinnishPoint layer. Each physics step clears
 * initSplat when the ball sits on that finish collider, freezes the ball below y = -2, and bursts
 * it when it rests on a block tagged StrangerDanger. A collision with "lukna" while initSplat is
 * set schedules Splat, and other collisions play a bounce sound. The burst paths spawn particles
 * and report the loss through the parent controller.
 */
using UnityEngine;
using System;

public class Ball : MonoBehaviour {


    public Material defMaterial;
    public Material goldMaterial;
    public Material silverMaterial;
    public Material bronzeMaterial;

    public LayerMask maskCheck;

    private LayerMask finnishMask;

    Transform holeTarget;
	MonolithController mc;

    public GameObject splatter, pok;

    public AudioClip collissionSound;

    //-----sounds / effects
    public bool initSplat;
    private bool draw;
    SoundControll _sc;
    Vector3 lastPos = Vector3.zero;
    public int currentNivo;
    

    public float tpy = 7.2f;
    float ok_distance = 1.1f;

    void Start()
    {
        defMaterial = Resources.Load("ball") as Material;
        gameObject.renderer.material = defMaterial;

        // The checks run bronze, silver, gold, and each one overwrites the material, so the
        // highest flag wins. With BRONZE and GOLDEN both set, the ball ends up gold.
        if (PlayerPrefsX.GetBool("BRONZE"))
        {
            bronzeMaterial = Resources.Load("ball_bronze") as Material;
            gameObject.renderer.material = bronzeMaterial;
        }

        if (PlayerPrefsX.GetBool("SILVER"))
        {
            silverMaterial = Resources.Load("ball_silver") as Material;
            gameObject.renderer.material = silverMaterial;
        }

        if (PlayerPrefsX.GetBool("GOLDEN"))
        {
            goldMaterial = Resources.Load("ball_gold") as Material;
            gameObject.renderer.material = goldMaterial; 
        }


        lastPos = Vector3.zero;
        _sc = GameObject.Find("MusicController").GetComponent<SoundControll>();

        // Both fields hold the same loaded prefab. Explode instantiates pok.
        splatter = pok = Resources.Load("BallParticle") as GameObject;

        maskCheck = LayerMask.GetMask("Block");

        finnishMask = LayerMask.GetMask("FinnishPoint");

        rigidbody.drag = 4;
        rigidbody.angularDrag = 4;

        // The ball must be parented under an object with MonolithController, because the loss
        // paths call mc.LooseGame.
        this.mc = transform.parent.gameObject.GetComponent<MonolithController>();

        // The raised height is applied only at the end of Start, after the hole setup, so the ball
        // starts at y = tpy (7.2 by default).
        Vector3 tp = transform.position;
        tp.y = tpy;

        this.holeTarget = GameObject.Find("holetarget").transform;

        holeTarget.transform.localRotation = Quaternion.identity;
        
        BoxCollider new_collider = holeTarget.gameObject.AddComponent<BoxCollider>();
        // Negating the vector puts the centre at (0, 0.35, 0) in local space, with a 0.8 cube
        // around it.
        new_collider.center = -new Vector3(0, -0.35f, 0);
        new_collider.size = Vector3.one * 0.8f;

        this.gameObject.GetComponent<Renderer>().castShadows = false;

        // The finish collider goes on FinnishPoint so the finnishMask raycasts in this class can
        // hit it.
        holeTarget.gameObject.layer = LayerMask.NameToLayer("FinnishPoint");

        transform.position = tp;          
	}

    

    void OnCollisionEnter(Collision col)
    {
        
        if (col.gameObject.gameObject.name == "lukna" && initSplat)
        {
            Vector3 dir = rigidbody.velocity * 2;

            RaycastHit hit; // blocker

            // The ball splats only if no finish collider lies within 2 units along its velocity
            // and none lies within 0.1 units below it. A ball heading into or sitting on the hole
            // is spared.
            if (!Physics.Raycast(transform.position, dir,out hit, 2f, finnishMask ) && !Physics.Raycast(transform.position, (Vector3.down * 2), out hit, 0.1f, finnishMask))
            {
                Debug.DrawRay(transform.position, dir * 3, Color.magenta);
                draw = true;
                // Clearing the flag before the delayed call stops further contacts from scheduling
                // Splat twice.
                initSplat = false;
                Invoke("Splat", .05f);
            }
        }
        else{
                        
            // The sound plays only when the local position has changed since the last sound, so
            // repeated contacts at the same spot stay silent.
            if(transform.localPosition != lastPos)
            {                 
                _sc.PlayBallSound(gameObject);
                lastPos = transform.localPosition;
            }    
                         
        }
        

    }

    void FixedUpdate()
    {

        Vector3 bottom = Vector3.down; // base
        Vector3 spherepos = transform.position;
        
        Debug.DrawRay(spherepos, bottom, Color.magenta);


        // This block only draws debug rays and prints the diagonals that have no Block within 2
        // units. It changes no state.
        if (draw)
        {
            Debug.DrawRay(spherepos, (Vector3.forward + Vector3.left) * 2 , Color.blue);
            Debug.DrawRay(spherepos, (Vector3.back + Vector3.right) * 2, Color.black);
            Debug.DrawRay(spherepos, (Vector3.left + Vector3.back) * 2, Color.yellow);
            Debug.DrawRay(spherepos, (Vector3.right + Vector3.forward) * 2, Color.white);

            
            Vector3[] Directions = new Vector3[4] { (Vector3.left + Vector3.back), (Vector3.right + Vector3.forward), (Vector3.forward + Vector3.left), (Vector3.back + Vector3.right) };
            RaycastHit hit;
                         
            for (int i = 0; i < Directions.Length; i++)
            {
                if (!Physics.Raycast(spherepos, Directions[i], out hit, 2f, maskCheck))
                {   
                    print(" Vector num is" + i);
                    Debug.DrawRay(spherepos, Directions[i] * 3, Color.magenta);
                    print(Directions[i] + " DIRECTION0");
                    
                }
            }

                                    
        }              

        RaycastHit touchinghole;
                
        // Touching the finish collider disarms the "lukna" splat for the rest of the run.
        if(Physics.Raycast(transform.position,(Vector3.down * 2), out touchinghole, 0.1f, finnishMask))
        {
            initSplat = false;
        }

        // Freezing a fallen ball also turns off the hazard check below, which runs only while the
        // body is non-kinematic.
        if (transform.position.y < -2f)
        {
            rigidbody.isKinematic = true;
        }
        

        if(rigidbody.isKinematic == false)
        {
            Debug.DrawRay(spherepos, bottom, Color.green);
            

            RaycastHit bottomobj; // blocker

            // The hazard check looks only 0.5 units down and only on the Block layer.
            if (Physics.Raycast(spherepos, bottom, out bottomobj, 0.5f, maskCheck))
            {
                if (bottomobj.collider.gameObject.tag == "StrangerDanger")
                {
                    if (bottomobj.collider.gameObject.name.StartsWith("movable"))
                    {
                        // A movable block that is moving downward (y == -1) does not kill the ball
                        // resting on it.
                        if(bottomobj.collider.gameObject.GetComponent<MovableBlock>().moveDirection.y == -1)
                        {
                            return;
                        }
                    }

                    

                    //===== EXPLODES
                    rigidbody.isKinematic = true;
                    draw = true;

                    Vector3[] Directions = new Vector3[4] { (Vector3.left + Vector3.back), (Vector3.right + Vector3.forward), (Vector3.forward + Vector3.left), (Vector3.back + Vector3.right) };

                    RaycastHit hit; // blocker

                    // The particles fly along the first diagonal with no Block within 2 units. If
                    // all four are blocked, no particles spawn, but the ball is still hidden and
                    // the loss is still reported.
                    for (int i = 0; i < Directions.Length; i++)
                    {
                        if (!Physics.Raycast(spherepos, Directions[i], out hit, 2f, maskCheck))
                        {   
                            Debug.DrawRay(spherepos, Directions[i] * 3, Color.magenta);
                            Explode(Directions[i]);
                            break;
                        }
                    }
                                        
                    renderer.enabled = false;
                    rigidbody.isKinematic = true;
                    collider.enabled = false;
                    
                    PokBall();
                }
                
            }
        }

       
    }

    /// <summary>
    /// Runs the same burst as the hazard path, for outside callers, without the tag or movement
    /// checks.
    /// </summary>
    public void ExternalExplode()
    {
        Vector3 spherepos = transform.position;

        rigidbody.isKinematic = true;
        draw = true;

        Vector3[] Directions = new Vector3[4] { (Vector3.left + Vector3.back), (Vector3.right + Vector3.forward), (Vector3.forward + Vector3.left), (Vector3.back + Vector3.right) };

        RaycastHit hit; // blocker

        for (int i = 0; i < Directions.Length; i++)
        {
            if (!Physics.Raycast(spherepos, Directions[i], out hit, 2f, maskCheck))
            {   
                Debug.DrawRay(spherepos, Directions[i] * 3, Color.magenta);
                Explode(Directions[i]);
                break;
            }
        }

        renderer.enabled = false;
        rigidbody.isKinematic = true;
        collider.enabled = false;

        PokBall();
    }

    /// <summary>
    /// Spawns four particles in the ball's current material and adds Vector3.up to dir before each
    /// impulse. For dir (1,0,1) the impulses are (1,1,1), (1,2,1), (1,3,1) and (1,4,1).
    /// </summary>
    void Explode(Vector3 dir)
    {

        for (int i = 0; i < 4; i++)
        {
            GameObject fd = Instantiate(pok) as GameObject;

            fd.renderer.material = renderer.material;
            fd.transform.position = transform.position + UnityEngine.Random.insideUnitSphere * 0.2f;

            _sc.PlayBallParticleSound(fd);
            

            dir += Vector3.up;

            fd.rigidbody.AddForce(dir, ForceMode.Impulse);
        }
    }

    void PokBall()
    {
        mc.LooseGame(0);
    }

    /// <summary>
    /// Runs 0.05 s after a qualifying "lukna" hit. It stops the game, reports the loss, bursts
    /// along the current velocity, then hides and freezes the ball.
    /// </summary>
    void Splat()
    {
        
        gameObject.collider.enabled = false;


        mc.GameOn = false;

        mc.LooseGame(0);

        Vector3 dir = rigidbody.velocity;

        print(dir.normalized + " VELOCITY");


        Vector3 explose = dir;

        Explode(explose);

        this.renderer.enabled = false;
        this.rigidbody.isKinematic = true;
        this.collider.enabled = false;
    }
	
}
