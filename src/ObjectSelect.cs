/*
 * Lets a user click a scene object to select it for editing in a shared panel. Selecting
 * highlights the object and fills the panel's name and size fields from its local scale. Every
 * instance adds its own listeners to the same panel controls, so the static selectedObjID decides
 * which instance acts: each handler compares it with its own instance id before changing anything.
 * When another object is selected, the previously selected instance sees the mismatch in Update
 * and restores its colour. Size fields show scale multiplied by unit, and edits are divided by
 * unit when written back.
 */
using UnityEngine;
using Valve.VR;
using Valve.VR.InteractionSystem;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ObjectSelect : MonoBehaviour
{  
    private Renderer trackRenderer;
    /// <summary>
    /// Shared by all instances. Update treats 0 as nothing selected yet, so no highlight is cleared
    /// while it is 0.
    /// </summary>
    private static int selectedObjID;
    /// <summary>
    /// Per-instance flag that stops a repeated click on the selected object from running selection
    /// again, which would save the highlight colour as originalColor.
    /// </summary>
    private bool isSelected;
    private GameObject editPanel;
    private InputField nameInput, widthInput, lengthInput, heightInput;
    private Button trackRotation;
    private Button deleteObj, buttonCorner, buttonCenter;
    private Text trackRotationText;
    private Dropdown unitDropDown;
    private Color selectionColor = new Color32(0, 176, 255, 255);
    private Color originalColor;
    /// <summary>
    /// Factor between stored scale and displayed field values, set by ToggleUnit to 1 or 39.37.
    /// </summary>
    private float unit = 1;

    /// <summary>
    /// Local position an object is returned to when deleted from the panel.
    /// </summary>
    public Vector3 defaultStockPosition = new Vector3(7,-2,8);
    void Start()
    {
        trackRenderer = GetComponent<Renderer>();
        // The controls are found by GameObject name. If a name is absent, Find returns null and
        // the GetComponent call that follows throws, so no listeners are registered.
        editPanel = GameObject.Find("ObjEdit");
        nameInput = GameObject.Find("Name").GetComponent<InputField>();
        widthInput = GameObject.Find("Width").GetComponent<InputField>();
        lengthInput = GameObject.Find("Length").GetComponent<InputField>();
        heightInput = GameObject.Find("Height").GetComponent<InputField>();
        deleteObj = GameObject.Find("DeleteObj").GetComponent<Button>();
        unitDropDown = GameObject.Find("UnitDropdown").GetComponent<Dropdown>();

        // One edit calls the matching handler on every instance that has run Start. The id check
        // inside each handler limits the change to the selected object.
        nameInput.onEndEdit.AddListener(delegate { SubmitName(nameInput); });
        widthInput.onEndEdit.AddListener(delegate { SubmitWidth(widthInput); });
        lengthInput.onEndEdit.AddListener(delegate { SubmitLength(lengthInput); });
        heightInput.onEndEdit.AddListener(delegate { SubmitHeight(heightInput); });
        deleteObj.onClick.AddListener(delegate { deleteObjClick(deleteObj); });
        unitDropDown.onValueChanged.AddListener(delegate { ToggleUnit(unitDropDown); });

        editPanel.GetComponent<CanvasGroup>().alpha = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // Example: A is selected and the id holds A's id. Clicking B stores B's id, so on A's next
        // frame A restores its colour and clears isSelected, and a later click reselects it.
        if (isSelected && selectedObjID != 0 && selectedObjID != this.gameObject.GetInstanceID())
        {
            trackRenderer.material.color = originalColor;
            isSelected = false;
        }
    }

    void OnMouseDown() {
        // Check if the mouse is not over any UI elements
        if (!isSelected && gameObject.tag == "DoNotSelect") {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                selectedObjID = 123457;
                editPanel.GetComponent<CanvasGroup>().alpha = 0;
            }
            return;
        }
        if (!isSelected)
        { 
            editPanel.GetComponent<CanvasGroup>().alpha = 1;
            // The id must be stored before ToggleUnit runs, because ToggleUnit acts only when the
            // id matches this instance.
            selectedObjID = this.gameObject.GetInstanceID();
            isSelected = true;
            // The panel's unit dropdown applies to this object too.
            ToggleUnit(unitDropDown);
            // The colour is read before it is overwritten, so Update can restore it later.
            originalColor = trackRenderer.material.color;
            trackRenderer.material.color = selectionColor;

            nameInput.text = gameObject.name;
            // Width maps to x, length to y and height to z. The Submit methods write back to the
            // same axes.
            widthInput.text = (gameObject.transform.localScale.x*unit).ToString();
            lengthInput.text = (gameObject.transform.localScale.y*unit).ToString();
            heightInput.text = (gameObject.transform.localScale.z*unit).ToString();
        }
    }

    private void SubmitName(InputField input)
    {
        if (selectedObjID == this.gameObject.GetInstanceID())
        {
            // The text is applied as entered, including empty text.
            gameObject.name = input.text;
        }
    }

    private void SubmitWidth(InputField input)
    {
        float value;
        if (selectedObjID == this.gameObject.GetInstanceID() && float.TryParse(input.text, out value))
        {
            // The entered value is divided by unit so that inches typed in are stored as metres,
            // e.g. 78.74 / 39.37 = 2. Empty or non-numeric text is ignored.
            gameObject.transform.localScale = new Vector3(value/unit, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
        }
    }

    /// <summary>
    /// Works like SubmitWidth but writes the y axis, which matches the Length field filled from
    /// localScale.y.
    /// </summary>
    private void SubmitLength(InputField input)
    {
        float value;
        if (selectedObjID == this.gameObject.GetInstanceID() && float.TryParse(input.text, out value))
        {
            gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x, value/unit, gameObject.transform.localScale.z);
        }
    }

    private void SubmitHeight(InputField input)
    {
        float value;
        if (selectedObjID == this.gameObject.GetInstanceID() && float.TryParse(input.text, out value))
        {
            gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x, gameObject.transform.localScale.y, value/unit);
        }
    }

    private void ToggleTrackRotation(Button trackRotation)
    {
        if (selectedObjID == this.gameObject.GetInstanceID())
        {
        }
    }

    private void SetCornerOrigin(Button buttonCorner)
    {
        if (selectedObjID == this.gameObject.GetInstanceID())
        {
            Image imageCorner = buttonCorner.GetComponent<Image>();
            Image imageCenter = buttonCenter.GetComponent<Image>();
            imageCorner.color = Color.white;
            imageCenter.color = Color.gray;
        }
    }

    private void SetCenterOrigin(Button buttonCenter)
    {
        if (selectedObjID == this.gameObject.GetInstanceID())
        {
            Image imageCorner = buttonCorner.GetComponent<Image>();
            Image imageCenter = buttonCenter.GetComponent<Image>();
            imageCenter.color = Color.white;
            imageCorner.color = Color.gray;
        }
    }

    private void ToggleUnit(Dropdown unitDropDown)
    {
        // unit is per instance, so an unselected instance keeps its old factor until OnMouseDown
        // re-syncs it with the dropdown.
        if (selectedObjID == this.gameObject.GetInstanceID())
        {
            // Index 0 gives unit 1 and index 1 gives 39.37. Any other index leaves unit and the
            // fields unchanged. The fields are redrawn from the current scale, so switching units
            // never resizes the object: a scale.x of 0.5 is shown as 0.5, then as about 19.685.
            switch (unitDropDown.value)
            {
                case 0:
                unit = 1;
                widthInput.text = (gameObject.transform.localScale.x*unit).ToString();
                lengthInput.text = (gameObject.transform.localScale.y*unit).ToString();
                heightInput.text = (gameObject.transform.localScale.z*unit).ToString();
                break;
                case 1:
                unit = 39.37f;
                widthInput.text = (gameObject.transform.localScale.x*unit).ToString();
                lengthInput.text = (gameObject.transform.localScale.y*unit).ToString();
                heightInput.text = (gameObject.transform.localScale.z*unit).ToString();
                break;
                default:
                break;
            }    
        }
    }

    private void deleteObjClick(Button deleteObj)
    {
        if (selectedObjID == this.gameObject.GetInstanceID())
        {
            // Needs a SteamVR_TrackedObject on this object. Disabling it stops the tracked pose
            // from driving the transform before the object is moved back.
            GetComponent<SteamVR_TrackedObject>().enabled = false;
            gameObject.transform.localPosition = defaultStockPosition;
            gameObject.transform.localRotation = Quaternion.identity;
            editPanel.GetComponent<CanvasGroup>().alpha = 0;
            // Storing a fixed nonzero id makes this object clear its highlight in its next Update.
            selectedObjID = 123457;
        }
    }
}
