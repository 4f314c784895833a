/*
 * Turns an NPC to face the player character by mirroring one local scale axis. Start finds the
 * CharacterWalk object and stores the chosen axis's starting scale. While isOnStory is false,
 * Update checks whether the character is within Distance and a Story event is active. If so, it
 * picks a sign from which side of the NPC the character stands on along world z, applies it once,
 * and latches SetSide. Otherwise it writes the stored scale back and clears the latch.
 */
using UnityEngine;

public class NPCLookAt : MonoBehaviour
{
    public enum AxisScale
    {
        X,
        Z
    }

    public enum Type
    {
        Left,
        Right
    }

    private GameObject Character;
    /// <summary>
    /// Range in world units, compared with the full 3D distance rather than just z.
    /// </summary>
    private float Distance = 2f;
    /// <summary>
    /// Latch set after the facing is chosen for the current approach, so a character crossing to
    /// the other z side gets no new turn until the reset branch runs.
    /// </summary>
    private bool SetSide = false;

    /// <summary>
    /// Kept with its sign, so a negative starting scale swaps which side counts as mirrored.
    /// </summary>
    [HideInInspector]
    public float Get_Scale_For_Direction;

    [Header("Select axis localscale for Set -/+")]
    public AxisScale SetAxisToSetLookAt;

    [Header("Set NPC Look at side in scene start.")]
    public Type StartSide = Type.Right;

    [HideInInspector]
    public bool isOnStory;

    // Start is called before the first frame update
    void Start()
    {
        // Needs a CharacterWalk in the scene; otherwise FindObjectOfType returns null and this
        // line throws.
        Character = FindObjectOfType<CharacterWalk>().gameObject;
        SetSide = false;
        isOnStory = false;
        if (SetAxisToSetLookAt == AxisScale.X)
        {
            Get_Scale_For_Direction = transform.localScale.x;
        } else if (SetAxisToSetLookAt == AxisScale.Z)
        {
            Get_Scale_For_Direction = transform.localScale.z;
        }

    }

    // Update is called once per frame
    void Update()
    {
        // When isOnStory is true nothing here runs, so whatever scale was last set is kept.
        if (!isOnStory)
        {
            float dis = Vector3.Distance(Character.transform.position, transform.position);
            Vector3 ChaPos = Character.transform.position;
            // Story is looked up every frame; the turn happens only while its EventIsActive is
            // true.
            if (dis <= Distance && FindObjectOfType<Story>().EventIsActive)
            {
                // Example on X with StartSide Right and a stored value of 1.5: character at z 3
                // and NPC at z 1 gives scale x -1.5, while character at z 0 gives 1.5; StartSide
                // Left swaps the two signs.
                if (ChaPos.z > this.transform.position.z)
                {
                    if (!SetSide)
                    {
                        if (SetAxisToSetLookAt == AxisScale.X)
                        {
                            if (StartSide == Type.Right)
                            {
                                this.transform.localScale = new Vector3(-Get_Scale_For_Direction, this.transform.localScale.y, this.transform.localScale.z);
                            }
                            else if (StartSide == Type.Left)
                            {
                                this.transform.localScale = new Vector3(Get_Scale_For_Direction, this.transform.localScale.y, this.transform.localScale.z);
                            }
                        }
                        else if (SetAxisToSetLookAt == AxisScale.Z)
                        {
                            if (StartSide == Type.Right)
                            {
                                this.transform.localScale = new Vector3(this.transform.localScale.x, this.transform.localScale.y, -Get_Scale_For_Direction);
                            }
                            else if (StartSide == Type.Left)
                            {
                                this.transform.localScale = new Vector3(this.transform.localScale.x, this.transform.localScale.y, Get_Scale_For_Direction);
                            }
                        }
                        
                       
                        SetSide = true;
                    }
                }
                else
                {
                    if (!SetSide)
                    {
                        if (SetAxisToSetLookAt == AxisScale.X)
                        {
                            if (StartSide == Type.Right)
                            {
                                this.transform.localScale = new Vector3(Get_Scale_For_Direction, this.transform.localScale.y, this.transform.localScale.z);
                            }
                            else if (StartSide == Type.Left)
                            {
                                this.transform.localScale = new Vector3(-Get_Scale_For_Direction, this.transform.localScale.y, this.transform.localScale.z);
                            }
                        } else if (SetAxisToSetLookAt == AxisScale.Z)
                        {
                            if (StartSide == Type.Right)
                            {
                                this.transform.localScale = new Vector3(this.transform.localScale.x, this.transform.localScale.y, Get_Scale_For_Direction);
                            }
                            else if (StartSide == Type.Left)
                            {
                                this.transform.localScale = new Vector3(this.transform.localScale.x, this.transform.localScale.y, -Get_Scale_For_Direction);
                            }
                        }

                        SetSide = true;
                    }
                }
            } 
            else
            {
                // When the character is out of range or no event is active, the stored value is
                // written back every frame, so the NPC returns to its start facing.
                if (SetAxisToSetLookAt == AxisScale.X)
                {
                    this.transform.localScale = new Vector3(Get_Scale_For_Direction, this.transform.localScale.y, this.transform.localScale.z);
                } else if (SetAxisToSetLookAt == AxisScale.Z)
                {
                    this.transform.localScale = new Vector3(this.transform.localScale.x, this.transform.localScale.y, Get_Scale_For_Direction);
                }
                    
                // Clearing the latch lets the next approach pick a side again.
                if (SetSide)
                {
                    SetSide = false;
                }
            }
        }


    }
}
