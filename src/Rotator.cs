using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Rotator : MonoBehaviour {

    MonolithController _mc;

    public bool moving;
    public bool animateRotator;

    public bool draggingUp;

    public bool dragging;
    float screenWidth;
    float screenHeight;
    float lastPosX;
    float lastPosY;
    Vector3 lastMousePos;

    List<float> targetedAngles;

    public Transform target;

    public LayerMask ignoreLayer;

    public Image _rotateImage;
    Color rotateOnColor;
    public Color rotateOffColor;

    GameObject _monolith;

    float startTime;
    bool dragY;
    bool LOCKVERT;
    bool draggingY;

    void Start () {
        _monolith = GameObject.Find("monolith");
        _mc = _monolith.GetComponent<MonolithController>();
        // More than six levels enables vertical dragging and narrows the view to fit the taller
        // block.
        if (_mc.nivoji.Length > 6)
        {
            dragY = true;
            Camera.main.fieldOfView = 28;
        } 


        //If target is not set, use the Main Camera that this prefab is parented to.
        if (target == null)
        {
            target = Camera.main.transform;
        }

        //Just a bitmask that allows us to ignore the correct layers as per the scene
        ignoreLayer = ~ignoreLayer;

        //Make sure the image on our canvas is disabled on startup
        rotateOnColor = _rotateImage.color;
        rotateOnColor.a = 0.2f;
        rotateOffColor = rotateOnColor;
        rotateOffColor.a = 0.0f;
        _rotateImage.color = rotateOffColor;


        //This List stores all of the angles that we want the pyramid to result in. Feel free to add 45 degree angles if needed
        targetedAngles = new List<float>();
        // Gives 0, 90, 180, 270 and 360; including 360 lets an angle such as 350 snap forward 10
        // degrees instead of back to 0.
        for (int i = 0; i < 5; i++)
            targetedAngles.Add(i * 90.0f);		


        //If this is attached to a pyramid rotator control then we will need to use an animation for the rotator rather than fade in/out
        if (animateRotator)
        {
            _rotateImage.gameObject.GetComponent<Animator>().enabled = true;
            _mc.target = null;
        }
        else
        {
            _rotateImage.gameObject.GetComponent<Animator>().enabled = false;
        }
    }

    float tolerance = 1f;
    float vFactor = 0.005f;
    bool transsitionFinnished = true;
    Vector3 targPos = Vector3.zero;
    bool calc = true;
    void Update () {

        screenWidth = Screen.width;
        screenHeight = Screen.height;

        //Used later for our math when checking for the closest angle
        Vector3 targAng = transform.rotation.eulerAngles;


       
            //Check to see if the mouse button is down
            if (Input.GetMouseButtonDown(0))
            {
                // Presses in the top tenth of the screen are ignored, e.g. above y = 1728 on a
                // 1920-pixel-high screen.
                if (Input.mousePosition.y < Screen.height - (Screen.height / 10f))
                {
                //if monolith is 7+ we allow vertical dragging, so set bool
                if (dragY)
                {
                    draggingUp = true;
                }
                startTime = Time.time;
                    //Set last mouse position for rotator control
                    lastMousePos = Input.mousePosition;

                    //Ready a Raycast to determine if we will be clicking/dragging on an object
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                draggingY = false;
                        RaycastHit hit;

                        //This raycasting code will allow us to ignore layers so that we don't detect rotation when dragging on our side buttons, etc
                        if (!Physics.Raycast(ray, out hit, 100, (int)ignoreLayer))
                        {
                            //clicking on our rotator control will allow us to start dragging. This does not stop the target of our camera from rotating on Update though, so don't disable the outside Updates
                            dragging = true;
                            // Positions are clamped to the screen and measured from its centre, so
                            // they range from minus half to plus half the width.
                            lastPosX = Mathf.Clamp(Input.mousePosition.x, 0, screenWidth) - screenWidth / 2.0f;
                            lastPosY = Mathf.Clamp(Input.mousePosition.y, 0, screenHeight) - screenHeight / 2.0f;
                        }
                    // The mask was inverted in Start, so a hit here means the press landed on an
                    // object the mask selects, which stops the rotation and, on a tower tall enough,
                    // starts a vertical drag.
                    if (Physics.Raycast(ray, out hit, 100, (int)ignoreLayer))
                    {
                        draggingY = true;
                        LOCKVERT = dragY;
                        lastPosX = Mathf.Clamp(Input.mousePosition.x, 0, screenWidth) - screenWidth / 2.0f;
                        lastPosY = Mathf.Clamp(Input.mousePosition.y, 0, screenHeight) - screenHeight / 2.0f;
                    }
            }
        }

            //Disable dragging and set the color of the rotator back to transparent
            if (Input.GetMouseButtonUp(0))
            {

            // Releasing clears all drag state so the next press starts from scratch.
            LOCKVERT = false;
            draggingUp = false;
            calc = true;
            targPos = target.position;
            draggingY = false;

            moving = false;
                if (dragging)
                {
                    //We're not using an animated rotator, so fade it back out
                    if (!animateRotator) _rotateImage.color = rotateOffColor;
                    dragging = false;

                transsitionFinnished = false;
                // Picks the snap angle nearest to the current Y angle; on a tie, the earlier angle
                // in the list wins.
                float smallestVal = float.PositiveInfinity;
                float targetVal = 0.0f;



                //Loop through each angle that we set from before
                foreach (float targ in targetedAngles)
                    {
                        //Calculate the difference between our current Y angle and our targeted angle. Store it if it's the smallest difference so far
                        float val = Mathf.Abs(targAng.y - targ);
                        if (val < smallestVal)
                        {
                            targetVal = targ;
                            smallestVal = val;
                        }
                    }


                //Return the difference between our current angle and the most desirable target angle
                float diff = targAng.y - targetVal;

                //Elastic effect when the pyramid is rotated. Uses the difference between our current angle and the target angle for the duration of the rotation effect
                float time = Mathf.Abs(diff / 90) * 4;

                // Time is a quarter second per 22.5 degrees away from the snap angle, so beyond
                // 22.5 degrees the elastic ease is used, e.g. 45 degrees takes 2 seconds.
                if (time > 1)
                    iTween.RotateAdd(gameObject, iTween.Hash("y", diff*-1, "time", time, "EaseType", "EaseOutElastic"));
                else
                    iTween.RotateAdd(gameObject, iTween.Hash("y", diff*-1, "time", .2f, "EaseType", "EaseOutQuad"));
                // Set straight after the tween starts, so the drag check below does not wait for
                // the snap to finish.
                transsitionFinnished = true;
                }
        }

            //If dragging, rotate the pyramid along it's Y Axis
            if (dragging && transsitionFinnished || transsitionFinnished && draggingY)
            {
                float pos = Mathf.Clamp(Input.mousePosition.x, 0, screenWidth) - screenWidth / 2.0f;
                float dif = lastPosX - pos;
                lastPosX = pos;
                // The denominator ranges from half to one and a half screen widths, never zero; at
                // the centre of a 1000-pixel screen each pixel turns 0.18 degrees.
                dif *= 180.0f / (Screen.width - pos);
                targAng.y -= dif;
                

            //vertical rotation
            Vector3 mousePos = Input.mousePosition;
            targPos = target.position;
            float dy = (mousePos.y - lastMousePos.y);
            
            // Moving the pointer up lowers the target by 0.005 units per pixel.
            targPos.y -= dy*vFactor;

            // The height is kept between 12 and five more than the number of rotations, e.g. 12 to
            // 15 with ten rotations.
            targPos.y = Mathf.Clamp(targPos.y, 12f, _mc.targetRotations.Length+ 5);
            
             if (LOCKVERT)
            {
                target.position = targPos;
                moving = true;
                target.position = targPos;
            }
            else if (!draggingY)
            {
                // Once a single frame turns more than one degree, calc stays false until release.
                if (Mathf.Abs(dif) >1) calc = false;

                transform.rotation = Quaternion.Euler(targAng);
                if (!animateRotator) _rotateImage.color = rotateOnColor;
            }
            // Stored every frame so dy is a per-frame change, not the distance from the press.
            lastMousePos = mousePos;
        }
	}
}
