/*
 * Drives a chain of pipe segments that animate in step. The root segment picks a random clip and
 * plays it. After the clip's length it raises OnAnimationPlay, then schedules its next play after
 * timeBetweenAnimations. Each child subscribes to its parent's event in Start. When the event
 * fires, the child copies the parent's STOP flag, plays the clip at the parent's index and raises
 * its own event, so playback cascades down the chain. Children are numbered in Start order, and
 * that number picks their outline color.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;
public class PipeAnimManager : MonoBehaviour
{
    /// <summary>
    /// Keyed by segment number; a number outside 0 to 5 makes the lookup throw.
    /// </summary>
    Dictionary<int, Color> colorDictionary = new Dictionary<int, Color>
    {
        { 0, Color.red},
        { 1, Color.magenta },
        { 2, Color.blue },
        { 3, Color.green },
        { 4, Color.cyan },
        { 5, Color.magenta}
    };

    public PipeAnimManager Parent;
    public PipeAnimManager Child;
    public float timeBetweenAnimations = 3f;
    public int maxRepetitions = 3;

    private void OnSetParent()
    {
        headTarget = Parent.tail;
        ConstraintSource CS = new ConstraintSource();
        CS.sourceTransform = headTarget.transform;
        head.AddSource(CS);
    }

    private void OnSetChild()
    {
        tailTarget = Child.head; 
    }

   [HideInInspector]public int children;
    public EPOOutline.Outlinable Outliner;
    [HideInInspector] public Color kolorek;
    public bool STOP;
    public AnimationClip[] animationClips;
    [HideInInspector] public int index;
   [HideInInspector] public int currentAnimationIndex = -1;
    Animator animator;
   string lastPlayedAnimation = "";
    int repetitionsCount = 0;
    [HideInInspector] public string textInput;
    [HideInInspector] public int number;
    public event Action<string, float> OnAnimationPlay;

    private void Start()
    {
        animator = GetComponent<Animator>();
       

        if (animationClips.Length > 0)
        {
            if (Parent == null)
            {
                PipePlayer();

                if (Outliner != null)
                {
                    kolorek = colorDictionary[number];
                    gameObject.GetComponent<EPOOutline.Outlinable>().OutlineParameters.Color = kolorek;
                    return;
                }
            }
            else
            {
                Parent.children++;
                number = Parent.children;
                Parent.OnAnimationPlay += ParentFin; //PROPAGACJA
                Debug.Log(gameObject.name + " Parent.number variable is equal " + Parent.number);
                if (Outliner != null)
                {
                    // Children count up in Start order; the first child reuses the parent's color,
                    // while the second (number 2) gets blue.
                    if (Parent.children == 1)
                    {
                        gameObject.GetComponent<EPOOutline.Outlinable>().OutlineParameters.Color = Parent.kolorek;
                        Debug.Log((gameObject.name + " runs A with Parent.Children " + Parent.children));
                        return;
                    }
                    kolorek = colorDictionary[number];
                    gameObject.GetComponent<EPOOutline.Outlinable>().OutlineParameters.Color = kolorek;
                    Debug.Log(gameObject.name + " runs B with Parent.Children " + Parent.children);
                    return;
                }
            }
            }
            else
            {
                Debug.LogWarning(gameObject.name + " No animation clips assigned!");
            }
        }

    void PipePlayer()
    {
        index = 0;
        int RandomAnimInt = UnityEngine.Random.Range(0, animationClips.Length);
        string animationName = animationClips[RandomAnimInt].name;
        // Returning here leaves index at 0 and schedules nothing, so the root's loop ends, because
        // only NotifyAnimationPlay reschedules PipePlayer.
        if (STOP)
        {
            return;
        }
        if (Parent == null) //ROOT
        {
            // A repeated clip is restarted from time 0; a different clip is blended in over 0.2
            // seconds.
            if (animationName == lastPlayedAnimation)
            {
                    animator.Play(animationName, 0, 0f);

            }
            else
            {
                animator.CrossFade(animationName, 0.2f);
            }

            lastPlayedAnimation = animationName;
            repetitionsCount++;

            // Every root play counts, whichever clip it is; with maxRepetitions 3 the third play
            // clears the counter and last name, so the next play cross-fades.
            if (repetitionsCount >= maxRepetitions)
            {
                repetitionsCount = 0;
                lastPlayedAnimation = "";
            }

            currentAnimationIndex = RandomAnimInt;
            // Invoke calls methods by name, so renaming NotifyAnimationPlay or PipePlayer breaks
            // scheduling without a compile error.
            Invoke("NotifyAnimationPlay", animationClips[RandomAnimInt].length);
            index = RandomAnimInt;
        }
        else
        {
            // Children play the clip the parent last picked, so their clip arrays must match the
            // parent's order and length.
            index = Parent.index;
            animationName = animationClips[index].name;
            // Starts at normalized time animPoint, so 0.5 begins the child halfway through the
            // clip.
            animator.Play(animationName, 0, animPoint);
            Invoke("NotifyAnimationPlay", animationClips[index].length);
        }
    }
    void EventHappen()
    {
        Debug.Log("Event happened.");
    }


    void NotifyAnimationPlay()
    {
        // Child handlers use neither the clip name nor the delay passed here.
        OnAnimationPlay?.Invoke(animationClips[UnityEngine.Random.Range(0, animationClips.Length)].name, timeBetweenAnimations);
        if (Parent == null)
        {
            Invoke("PipePlayer", timeBetweenAnimations);
        }
    }

    void ParentFin(string animationName, float length)
    {
        // Copying the flag on each event lets a STOP set higher in the chain halt lower segments
        // when the next event arrives.
        STOP = Parent.STOP;
        if (STOP == false)
        {
            PipePlayer();
        }
    }

    [SerializeField, Range(0,1f)] float animPoint = 0.5f;
    public AimConstraint head;
    public AimConstraint headTarget;
    public AimConstraint mid;
    public AimConstraint midTarget;
    public AimConstraint tail;
    public AimConstraint tailTarget;
}
