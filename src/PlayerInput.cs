/*
 * Turns four UI buttons and four keys into pairs of down and up actions that other components
 * subscribe to. Start adds an EventTrigger with pointer-down and pointer-up entries to each
 * button, and Update raises the same actions from the R, A, L and S keys. The left button and the
 * A key drive the back actions, right and L drive front, and flip and S drive flip. TriggerEnabled
 * and EnableAll switch only the buttons' triggers, so the keys keep working.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RagdollController))]
public class PlayerInput : MonoBehaviour
{
    [SerializeField]
    private Button reset;
    [SerializeField]
    private Button left;
    [SerializeField]
    private Button right;
    [SerializeField]
    private Button flip;
    /// <summary>
    /// Each field is null until something subscribes with +=; TriggerAction skips a null field.
    /// </summary>
    public System.Action resetDown;
    public System.Action resetUp;
    public System.Action backDown;
    public System.Action backUp;
    public System.Action frontDown;
    public System.Action frontUp;
    public System.Action flipDown;
    public System.Action flipUp;

    void Start()
    {
        AssignCallback(reset,eventD => {TriggerAction(resetDown);},eventU => {TriggerAction(resetUp);});
        AssignCallback(left,eventD => {TriggerAction(backDown);},eventU => {TriggerAction(backUp);});
        AssignCallback(right,eventD => {TriggerAction(frontDown);},eventU => {TriggerAction(frontUp);});
        AssignCallback(flip,eventD => {TriggerAction(flipDown);},eventU => {TriggerAction(flipUp);});
    }

    /// <summary>
    /// On the first enable this runs before Start has added the triggers, so EnableAll may find no
    /// EventTrigger yet.
    /// </summary>
    void OnEnable(){
        EnableAll();
    }

    void OnDisable(){
        // A NullReferenceException, for instance from an unassigned button, is caught and ignored,
        // and the lines after it are skipped.
        try{
            left.GetComponent<EventTrigger>().enabled = false;
            right.GetComponent<EventTrigger>().enabled = false;
            flip.GetComponent<EventTrigger>().enabled = false;
        }catch(System.NullReferenceException e){
            
        }
        
    }
    void Update()
    {
        if(Input.GetKeyDown("r")){
            TriggerAction(resetDown);
        }
        if(Input.GetKeyUp("r")){
            TriggerAction(resetUp);
        }
        if(Input.GetKeyDown("a")){
            TriggerAction(backDown);
        }
        if(Input.GetKeyUp("a")){
            TriggerAction(backUp);
        }
        if(Input.GetKeyDown("l")){
            TriggerAction(frontDown);
        }
        if(Input.GetKeyUp("l")){
            TriggerAction(frontUp);
        }
        if(Input.GetKeyDown("s")){
            TriggerAction(flipDown);
        }
        if(Input.GetKeyUp("s")){
            TriggerAction(flipUp);
        }
    }

    private void AssignCallback(Button button,UnityEngine.Events.UnityAction<BaseEventData> downCall,UnityEngine.Events.UnityAction<BaseEventData> upCall)
    {
        // Adds a fresh EventTrigger component; the GetComponent<EventTrigger> calls in the other
        // methods then find this one.
        var eventTrigger = button.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entryD = new EventTrigger.Entry();
        entryD.eventID = EventTriggerType.PointerDown;
        EventTrigger.Entry entryU = new EventTrigger.Entry();
        entryU.eventID = EventTriggerType.PointerUp;
        
        entryD.callback.AddListener(downCall);
        entryU.callback.AddListener(upCall);
        eventTrigger.triggers.Add(entryD);
        eventTrigger.triggers.Add(entryU);
    }

    private void TriggerAction(System.Action action)
    {
        if(action != null){
            action();
        }
        
    }

    /// <summary>
    /// Names that match no case are ignored. "left" switches the button that raises the back
    /// actions, "right" the front one, and "tuck" the flip one.
    /// </summary>
    public void TriggerEnabled(string[] triggerNames, bool enabled){
        try{
            foreach(string name in triggerNames){
                switch(name)
                {
                    case "reset":
                        reset.GetComponent<EventTrigger>().enabled = enabled;
                        break;
                    case "left":
                        left.GetComponent<EventTrigger>().enabled = enabled;
                        break;
                    case "right":
                        right.GetComponent<EventTrigger>().enabled = enabled;
                        break;
                    case "tuck":
                        flip.GetComponent<EventTrigger>().enabled = enabled;
                        break;
                }
            }
        }catch(System.NullReferenceException e){
            
        }
        
    }

    public void EnableAll(){
        try{
            reset.GetComponent<EventTrigger>().enabled = true;
            left.GetComponent<EventTrigger>().enabled = true;
            right.GetComponent<EventTrigger>().enabled = true;
            flip.GetComponent<EventTrigger>().enabled = true;
        }catch(System.NullReferenceException e){
            
        }
    }
}
