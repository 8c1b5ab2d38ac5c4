using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps an undo stack of face moves; Rewind always undoes the most recent step first.
/// </summary>
public class TimeRewind : MonoBehaviour
{
    MonolithController _mc;
    //rewindSteps is a list that has a custom type called RewindStep
    //RewindSteps stores the original gameobject, start rotation, end, start/end position of the ball, bool of whether or not the gameobject is movable in any way and the start/end position if so. Also stores moves
    public List<RewindStep> rewindSteps;
    Vector3 ballScale;
    GameObject _ball;
    Vector3 posVector;
    void Awake()
    {
        //Create a new list
        rewindSteps = new List<RewindStep>();
    }

    /// <summary>
    /// Start replaces the list made in Awake, so steps added between Awake and Start are discarded.
    /// </summary>
    void Start()
    {
        _mc = GameObject.Find("monolith").GetComponent<MonolithController>();
        _ball = _mc.ball;

        ballScale = _ball.transform.localScale;
        //Create a new list
        rewindSteps = new List<RewindStep>();
    }
    /// <summary>
    /// Add rotation value to the known "path" of the monolith faces. 
    /// </summary>
    /// <param name="target">The rotating face of the monolith.</param>
    /// <param name="startRotation">The original rotation of the face before it was rotated.</param>
    /// <param name="endRotation">The face's rotation after it was moved.</param>
    /// <param name="bsp">Ball start position before rotation.</param>
    /// <param name="bep">Ball end position after rotation.</param>
    /// <param name="movable">Is this a movable object?(not in use)</param>
    /// <param name="movableStartPos">Start position if movable is true.</param>
    /// <param name="movableEndPos">End position if movsble is true.</param>
    /// <param name="moves">Moves left when this step was recorded.</param>
    public void AddElement(GameObject target, Quaternion startRotation, Quaternion endRotation, Vector3 bsp, Vector3 bep, bool movable, Vector3 movableStartPos, Vector3 movableEndPos, int moves)
    {
        //This adds a new RewindStep element to our rewindSteps list
        rewindSteps.Add(new RewindStep(target, startRotation, endRotation, bsp, bep, movable, movableStartPos, movableEndPos, moves));
    }

    public void Rewind(Vector3 ballPos)
    {
            //If there are any elements in the list
            if (rewindSteps.Count > 0)
            {
                //Get the last element that was added to the rewindSteps list
                RewindStep lastElement = rewindSteps[rewindSteps.Count - 1];

                //Just to make things easier to read, create more explicit variable names
                GameObject targ = lastElement.target;
                Quaternion endRotation = lastElement.endRotation;
                Quaternion rotation = lastElement.startRotation;
                Vector3 posVector = lastElement.movableEndPosition;
                Vector3 originalPos = lastElement.movableStartPosition;
           
            // A positive x gives back the moves spent since the step was recorded; a negative x
            // adds a single move.
            int x = lastElement.moves - _mc.movesLeft;
            Debug.LogWarning(x);
            if (x > 0) _mc.AdditionalMoves(x);
			else if (x<0)  _mc.AdditionalMoves(1); //Move count is trigger on rotation so we need to address timing issues.

            //If it has no movement or sliding start/end positions then we can just directly rotate it with iTween
            Debug.LogWarning("ROTATE IT");
            // Each step is removed as soon as its tween starts, so a second Rewind call takes the
            // step before it.
            if (!lastElement.movable)
                {
                // Stays false until EndRewind runs when the tween completes.
                _mc.transsitionFinnished = false;
                    // Snapping to the recorded end rotation first makes the tween start from a
                    // known state.
                    targ.transform.localRotation = endRotation;
                    
                    //Tween the target back
                    iTween.RotateTo(targ, iTween.Hash("rotation", rotation.eulerAngles, "OnComplete", "EndRewind", "OnCompleteTarget", gameObject, "OnCompleteParams", lastElement.ballStartPosition, "isLocal", true, "time", .2f));
                    //Since we're done with this rewind element, it's no longer needed and saves us some memory to delete it
                    rewindSteps.RemoveAt(rewindSteps.Count - 1);
                }
                else //If there is a start/end pos, assume we're moving so it's not as simple as just rotating the object
                {
                _mc.transsitionFinnished = false;
                // Placed at its recorded end position first so the slide back starts from there.
                targ.transform.position = posVector;

                    //Move to the original position of movable translation
                    iTween.MoveTo(targ, iTween.Hash("position", originalPos, "OnComplete", "EndRewind", "OnCompleteTarget", gameObject, "OnCompleteParams", lastElement.ballStartPosition, "time", .2f));
                    //This operation isn't needed any longer so remove it to save some memory
                    rewindSteps.RemoveAt(rewindSteps.Count - 1);
                }
            }
            else
            { //Stop everything when we're at the start
                // With nothing left to undo no tween runs and EndRewind is never called, so the
                // state is restored here.
                _mc.transsitionFinnished = true;
                _mc.RemoveEffect();
                Debug.LogWarning("END OF REWINDING");
            }
    }

    //After the rewind tween completes, place the ball at its recorded position and keep its rigidbody kinematic
    void EndRewind(Vector3 endPos)
    {
        // Called by iTween on completion, with the ball's start position for the undone step as
        // its argument.
        _mc.transsitionFinnished = true;
        _ball.GetComponent<Rigidbody>().isKinematic = true;

        // The ball is placed before the parents are reset, so it ends up attached at the restored
        // spot.
        _ball.transform.position = endPos;
        _mc.SetDynamicParents();
        _mc.RemoveEffect();
        // Checked last, after the ball and parents are restored, so it sees the final state.
        _mc.CheckRewindPossible();
    }
    void MakeBallKinematic()
    {

    }
    void RepositionBall(Vector3 pos)
    {
        _ball.transform.position = pos;
        _mc.RoundBallPoss();
    }
   
    //Class of A RewindStep that we invoked in everything in this list earlier
    public class RewindStep
    {
        public GameObject target;
        public Quaternion startRotation;
        public Quaternion endRotation;
        public Vector3 ballStartPosition;
        public Vector3 ballEndPosition;
        public int moves;

        public bool movable;
        public Vector3 movableStartPosition;
        public Vector3 movableEndPosition;
        
        //Initialize with mandatory variables and optional initialization for the movable object
        public RewindStep(GameObject targ, Quaternion sRotation, Quaternion eRotation, Vector3 bsp, Vector3 bep, bool mov, Vector3 smp, Vector3 emp, int m = 0)
        {
            target = targ;
            startRotation = sRotation;
            endRotation = eRotation;
            ballStartPosition = bsp;
            ballEndPosition = bep;

            movable = mov;
            movableStartPosition = smp;
            movableEndPosition = emp;
            // Moves defaults to 0 when it is not supplied.
            moves = m;
        }
    }
}
