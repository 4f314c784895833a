using UnityEngine;

public class StencilPicker : MonoBehaviour
{
    public int Stencil;
    private Renderer rend;

    void Start()
    {
        // Runs once, so later changes to Stencil don't reach the materials; the object's own
        // Renderer is skipped because only children are visited.
        SetStencilOnDescendants(transform);
    }

    void Update()
    {

    }

    void SetStencilOnDescendants(Transform parent)
    {
        foreach (Transform child in parent)
        {
            rend = child.GetComponent<Renderer>();
            if (rend != null)
            {
                // Accessing material gives each renderer its own material copy, so shared
                // materials stay unchanged.
                rend.material.SetFloat("_Stencil", Stencil);
            }
            // Recursion reaches every depth of the hierarchy.
            SetStencilOnDescendants(child);
        }
    }
}
