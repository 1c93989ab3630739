/*
 * Moves, scales and rotates the planeDXF plane from UI buttons, from optional arrow and keypad
 * keys, and by optional mouse dragging. Buttons and held keys share MovePlane, IncreaseScale and
 * DecreaseScale, which all use currentStep, toggled between 0.1 and 0.01. Update copies any scale
 * change, whatever its source, into scaleInput. Editing that field rescales the plane uniformly.
 * Dragging keeps the plane at its screen depth and keeps the offset between cursor and plane that
 * existed at the click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlanControl : MonoBehaviour
{    
    public Text backgroundButtonText;
    public GameObject planeDXF;
    /// <summary>
    /// Update compares the scale with this cached value, so the text field is rewritten only when
    /// the scale changes and is not overwritten while the user types.
    /// </summary>
    private Vector3 lastScale;

    private float coarseStep = 0.1f;
    private float fineStep = 0.01f;
    /// <summary>
    /// The step is a world distance for moves and a fraction for scaling: 0.1 means 0.1 units or
    /// 10%.
    /// </summary>
    private float currentStep;

    public Button upButton, downButton, leftButton, rightButton, increaseScaleButton, decreaseScaleButton, toggleStepButton;
    public InputField scaleInput;

    public bool bKeyboardcontrol = false;
    public bool bMouseControl = false;
    private Vector3 dragOffset;
    private float dragZ;
    private bool isDragging = false;

    public Text currentLayer;
    public Text loadedFilePath;

    void Start()
    {
        currentStep = coarseStep;

        // Up and down move along world x, left and right along world z. The arrow keys in Update
        // use the same mapping.
        upButton.onClick.AddListener(() => MovePlane(Vector3.left));        
        downButton.onClick.AddListener(() => MovePlane(Vector3.right));
        leftButton.onClick.AddListener(() => MovePlane(Vector3.back));
        rightButton.onClick.AddListener(() => MovePlane(Vector3.forward));
        increaseScaleButton.onClick.AddListener(IncreaseScale);
        decreaseScaleButton.onClick.AddListener(DecreaseScale);
        toggleStepButton.onClick.AddListener(ToggleStepSize);
        scaleInput.onEndEdit.AddListener(OnScaleInputEndEdit);

        lastScale = planeDXF.transform.localScale;
    }

    void Update()
    {
        if (planeDXF != null) 
        {
            if(lastScale != planeDXF.transform.localScale)
            {
                // Only x is shown, with four decimals, so a typed value is reformatted once
                // OnScaleInputEndEdit applies it.
                scaleInput.text = planeDXF.transform.localScale.x.ToString("F4");
                lastScale = planeDXF.transform.localScale;
            }

            if (bKeyboardcontrol) 
            {
                // GetKey is true on every frame a key is held, so a held key moves or scales by
                // one step per frame.
                if (Input.GetKey(KeyCode.UpArrow)) {
                    MovePlane(Vector3.left);
                }
                if (Input.GetKey(KeyCode.DownArrow)) {
                    MovePlane(Vector3.right);
                }
                if (Input.GetKey(KeyCode.LeftArrow)) {
                    MovePlane(Vector3.back);
                }
                if (Input.GetKey(KeyCode.RightArrow)) {
                    MovePlane(Vector3.forward);
                }
                // Scaling compounds: holding plus for 10 frames at 10% gives 1.1^10, about 2.59
                // times the size.
                if (Input.GetKey(KeyCode.KeypadPlus)) {
                    IncreaseScale();
                }
                if (Input.GetKey(KeyCode.KeypadMinus)) {
                    DecreaseScale();
                }
            }
        

            if (bMouseControl && Input.GetMouseButtonDown(0)) {
            // Check if the mouse is not over any UI elements
                if (!EventSystem.current.IsPointerOverGameObject()) {

                    RaycastHit hit;
                    // A drag starts only when the ray's first hit is the plane itself. A click
                    // anywhere else outside the UI cancels dragging.
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit) && hit.transform == planeDXF.transform) {
                        // The plane's screen depth is stored so the cursor is projected onto a
                        // camera-facing plane at that depth for the whole drag.
                        dragZ = Camera.main.WorldToScreenPoint(planeDXF.transform.position).z;
                        Vector3 mousePosition = Input.mousePosition;
                        mousePosition.z = dragZ;
                        // Saving this offset stops the plane's pivot from jumping to the cursor
                        // when the drag starts.
                        dragOffset = planeDXF.transform.position - Camera.main.ScreenToWorldPoint(mousePosition);
                        isDragging = true;
                    }
                    else {
                            isDragging = false;
                        }
                }
            }

            if (bMouseControl && Input.GetMouseButton(0) && isDragging) {
                Vector3 mousePosition = Input.mousePosition;
                mousePosition.z = dragZ;
                planeDXF.transform.position = Camera.main.ScreenToWorldPoint(mousePosition) + dragOffset;
            }

            // Checked even when mouse control is off, so releasing the button always ends a drag.
            if (Input.GetMouseButtonUp(0)) {
                isDragging = false;
            }
        
        }
    }

    void MovePlane(Vector3 direction)
    {
        planeDXF.transform.Translate(direction * currentStep, Space.World);
    }

    void IncreaseScale()
    {
        // All axes are multiplied. A 10% increase followed by a 10% decrease leaves 1.1 × 0.9 =
        // 0.99 of the size, not the original.
        planeDXF.transform.localScale *= (1 + currentStep);
    }

    void DecreaseScale()
    {
        planeDXF.transform.localScale *= (1 - currentStep);
    }

    void ToggleStepSize()
    {
        // The exact float comparison works because currentStep is only ever assigned from these
        // two fields.
        currentStep = (currentStep == coarseStep) ? fineStep : coarseStep;
        toggleStepButton.GetComponentInChildren<Text>().text = (currentStep == coarseStep) ? "10%" : "1%";
    }

    public void ResetBckgPositionButton() 
    {
        // Only x and z of the local position are reset; height is kept.
        planeDXF.transform.localPosition = new Vector3(0f, planeDXF.transform.localPosition.y, 0f);
    }

    void OnScaleInputEndEdit(string value)
    {
        if (float.TryParse(value, out float newScale))
        {
            Vector3 currentScale = planeDXF.transform.localScale;
            // The factor comes from x alone and is applied to every axis, so proportions are kept.
            // Example: scale (2,1,2) with 3 typed gives a factor of 1.5 and a scale of (3,1.5,3).
            // Non-numeric text is ignored.
            float scaleFactor = newScale / currentScale.x; // Assuming uniform scaling
            planeDXF.transform.localScale = new Vector3(currentScale.x * scaleFactor, currentScale.y * scaleFactor, currentScale.z * scaleFactor);
        }
    }

    public void FlipBackground()
    {
        planeDXF.transform.Rotate(0f, 180f, 0f);
    }

    public void RotateModel(string axis)
    {
        // Each call adds 90 degrees about the plane's own axis. Names are case-sensitive, and any
        // other string does nothing.
        switch(axis)
        {
            case "x":
                planeDXF.transform.Rotate(90f, 0f, 0f);
                break;
            case "y":
                planeDXF.transform.Rotate(0f, 90f, 0f);
                break;
            case "z":
                planeDXF.transform.Rotate(0f, 0f, 90f);
                break;
            default:
                break;
        }
    }
    public void ToggleKeyboardConrtol()
    {
        bKeyboardcontrol = !bKeyboardcontrol;
    }

    public void ToggleMouseControl()
    {
        bMouseControl = !bMouseControl;
    }  
}
