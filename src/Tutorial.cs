/*
 * Runs a staged ragdoll tutorial. The stage number lives in Loader.Instance.tutorial, so it
 * survives the scene reloads that separate stages. Start subscribes to the ground-contact and
 * crash events and starts one coroutine that runs the branch for the current stage. Each branch
 * pauses time, shows panels or button hints, and waits on the flags next, contact and failed,
 * which input and game events set. A passed stage raises the number and reloads the scene, a
 * failed one shows a panel and reloads the same stage, and Back and Skip move one stage either
 * way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    [SerializeField]private Text text;
    [SerializeField]private GameObject panel;


    [SerializeField]private GameObject reset;
    [SerializeField]private GameObject back;
    [SerializeField]private GameObject front;
    [SerializeField]private GameObject tuck;
    /// <summary>
    /// The stage waits compare this transform's y position with thresholds such as 1.1, 1.5 and 1.
    /// </summary>
    [SerializeField]private Transform root;
    [SerializeField] private ScoreKeeper scoreKeeper;
    [SerializeField]private GameObject finishCube;
    [SerializeField]private GameObject StepCube;
    private PlayerInput input;

    private RagdollController player;

    /// <summary>
    /// Continue sets next, the ground-contact event sets contact, and the crash event sets failed.
    /// The Wait helpers and ShowPanel poll these flags and clear them.
    /// </summary>
    private bool next,failed,contact;

    // Start is called before the first frame update
    void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so a reloaded stage leaves no old handlers.
        EventManager.OnGroundContact += Contact;
        EventManager.OnCrash += Failed;

        input = GetComponent<PlayerInput>();
        player = GetComponent<RagdollController>();
        StartCoroutine(TutorialRoutine());
    }

    void OnDestroy()
    {
        EventManager.OnGroundContact -= Contact;
        EventManager.OnCrash -= Failed;
    }

    /// <summary>
    /// The stages are checked in rising order with plain ifs. A stage that sets the next number
    /// without reloading, as stage 0 does, therefore runs straight into the next branch in the same
    /// pass.
    /// </summary>
    private IEnumerator TutorialRoutine()
    {
        if(Loader.Instance.tutorial == 0)
        {
            // welcome / explain physics
            yield return StartCoroutine(ShowPanel("Introduction: \n\nWelcome to the Ragdoll Backflips tutorial! Here you will learn the basic controls and gameplay mechanics of this game."));
            yield return StartCoroutine(ShowPanel("Introduction: \n\nAll movement in this game is physics based.That means you only control the muscles and joints of your character and the game will figure out how it moves in the environment."));
            // All four button hints are shown together beside the controls panel and hidden again
            // once it is dismissed.
            reset.gameObject.SetActive(true);
            back.gameObject.SetActive(true);
            front.gameObject.SetActive(true);
            tuck.gameObject.SetActive(true);
            yield return StartCoroutine(ShowPanel("There are 4 Buttons you need to know:\n\nReset: Restart the current level.\nBack: Swing up arms, arch back and extend legs. \nTuck: Engage tucked position to rotate faster. \nFront: Arms back, upper body down and legs bent."));

            reset.gameObject.SetActive(false);
            back.gameObject.SetActive(false);
            front.gameObject.SetActive(false);
            tuck.gameObject.SetActive(false);


            yield return StartCoroutine(ShowPanel("Backflip:\n\nLet's start with a simple backflip: \nFirst wait until the characters feet are a close to the ground."));

            // No reload follows, so stage 1 starts at once below.
            Loader.Instance.tutorial = 1;
        }
        if(Loader.Instance.tutorial == 1)
        {
            // lock player actions to back and front
            input.TriggerEnabled(new string[]{"left","right","tuck"},false);
            player.enabled = true;
            // At half speed WaitForSeconds counts scaled time, so the later 0.1 second wait lasts
            // 0.2 real seconds.
            Time.timeScale = .5f;

            // Waits until the character has come down to 1.1 before asking for the back press.
            yield return new WaitUntil(() => root.position.y <= 1.1f);
            // show pause screen with instruction
            Time.timeScale = 0f;
            back.SetActive(true);
            back.transform.Find("Description").GetComponent<Text>().text = "Press and hold the \"Back\" button to initiate the backflip";

            input.TriggerEnabled(new string[]{"left"},true);
            // Continue is subscribed only for this one wait and removed right after, so later back
            // presses no longer advance the tutorial.
            input.backDown += Continue;
            yield return StartCoroutine(WaitForNext());
            input.backDown -= Continue;

            back.SetActive(false);
            Time.timeScale = .5f;

            // failed holds whatever the crash event set since the last panel or contact wait
            // cleared it.
            yield return new WaitUntil(() => root.position.y > 1.5f || failed);
            // show pause to show next instruction
            Time.timeScale = 0f;
            if(failed){
                
                yield return StartCoroutine(ShowPanel("Backflip:\n\nAlmost.. Remember to hold the buttons and not just tap it.",true));
                yield break;
            }

            front.SetActive(true);
            front.transform.Find("Description").GetComponent<Text>().text = "Press and hold the \"Front\" button to pull your legs down";   

            input.TriggerEnabled(new string[]{"right"},true);

            input.frontDown += Continue;
            yield return StartCoroutine(WaitForNext());
            input.frontDown -= Continue;

            front.SetActive(false);

            Time.timeScale = .5f;
            yield return StartCoroutine(WaitForContact());
            // Waits 0.1 scaled seconds, 0.2 real at half speed, before failed is checked again.
            yield return new WaitForSeconds(.1f);
            
            if(failed){
                
                yield return StartCoroutine(ShowPanel("Backflip:\n\nAlmost.. Remember to hold the buttons and not just tap it.",true));
                yield break;
            }
            yield return StartCoroutine(ShowPanel("Backflip:\n\nWell Done! Now try it on your own."));
            input.EnableAll();

            Loader.Instance.tutorial = 2;
            // The reload restarts Start and this routine, which then enters stage 2.
            Loader.Instance.loadScene("current");
        }
        // The player now tries unaided. The first contact is the landing from the spawn, then the
        // body must rise above 1 and land again.
        if(Loader.Instance.tutorial == 2)
        {
            Time.timeScale = 0.5f;
            yield return StartCoroutine(WaitForContact());

            yield return new WaitUntil(() => root.transform.position.y > 1 || failed);
            yield return StartCoroutine(WaitForContact());
            yield return new WaitForSeconds(.1f);
            if(failed){
                
                yield return StartCoroutine(ShowPanel("Backflip:\n\nTry landing on your feet, you can do it! It's all about timing. \nIf you are having trouble, press the \"Previous\" button, to go back to the last step.",true));
                yield break;
            }
            
            // Any other trick name from the ScoreKeeper shows a panel and reloads the same stage.
            if(scoreKeeper.lastTrick == "Backflip"){
                yield return StartCoroutine(ShowPanel("Backflip:\n\nAwesome, you're a natural!"));
                Loader.Instance.tutorial = 3;
                Loader.Instance.loadScene("current");
                yield break;
            }
            yield return StartCoroutine(ShowPanel("Backflip:\n\nGood job but that wasn't a Backflip!",true));
            yield break;
        }
        // Guided double run: the loop asks for back and then front twice. The first round waits on
        // height, while the second waits fixed times instead: 0.4 and 0.5 scaled seconds, or 0.8
        // and 1.0 real.
        if(Loader.Instance.tutorial == 3)
        {
            input.TriggerEnabled(new string[]{"left","right","tuck"},false);
            yield return StartCoroutine(ShowPanel("Backflip x 2:\n\nLet's go for 2 in a row this time!"));
            for(int i=0;i<2;i++){
                Time.timeScale = .5f;
                if(i == 0){
                    yield return new WaitUntil(() => root.position.y <= 1.1f);
                }else{
                    yield return new WaitForSeconds(0.4f);
                }
                
                // show pause screen with instruction
                Time.timeScale = 0f;
                back.SetActive(true);
                back.transform.Find("Description").GetComponent<Text>().text = "Press and hold the \"Back\" button to initiate the backflip";

                input.TriggerEnabled(new string[]{"left"},true);
                input.backDown += Continue;
                yield return StartCoroutine(WaitForNext());
                input.backDown -= Continue;

                back.SetActive(false);
                Time.timeScale = .5f;
                if(i == 0){
                    // Requiring upward velocity as well as height lets the check pass only while
                    // rising past 1.5, not while falling past it.
                    yield return new WaitUntil(() => (root.position.y > 1.5f && root.GetComponent<Rigidbody>().velocity.y > 0) || failed);
                }else{
                    yield return new WaitForSeconds(0.5f);
                }
                // show pause to show next instruction
                Time.timeScale = 0f;
                if(failed){
                    
                    yield return StartCoroutine(ShowPanel("Backflip x 2:\n\nAlmost.. Remember to hold the buttons and not just tap it.",true));
                    yield break;
                }

                front.SetActive(true);
                front.transform.Find("Description").GetComponent<Text>().text = "Press and hold the \"Front\" button to pull your legs down";   

                input.TriggerEnabled(new string[]{"right"},true);

                input.frontDown += Continue;
                yield return StartCoroutine(WaitForNext());
                input.frontDown -= Continue;
                
                front.SetActive(false);
            }
            Time.timeScale = .5f;
            yield return StartCoroutine(WaitForContact());
            yield return new WaitForSeconds(.1f);
            
            if(failed){
                
                yield return StartCoroutine(ShowPanel("Backflip x 2:\n\nAlmost.. Remember to hold the buttons and not just tap it.",true));
                yield break;
            }
            yield return StartCoroutine(ShowPanel("Backflip x 2:\n\nWell Done! Now try it on your own."));
            input.EnableAll();

            Loader.Instance.tutorial = 4;
            Loader.Instance.loadScene("current");
        }
        // Two unaided jumps in a row: each must land without a crash and register as "Backflip".
        // Either failure reloads stage 4.
        if(Loader.Instance.tutorial == 4)
        {
            Time.timeScale = 0.5f;
            yield return StartCoroutine(WaitForContact());

            yield return new WaitUntil(() => root.transform.position.y > 1 || failed);
            yield return StartCoroutine(WaitForContact());
            yield return new WaitForSeconds(.1f);
            if(failed){
                
                yield return StartCoroutine(ShowPanel("Backflip x 2:\n\nTry landing on your feet, you can do it! It's all about timing. \nIf you are having trouble, press the \"Previous\" button, to go back to the last step.",true));
                yield break;
            }
            
            if(scoreKeeper.lastTrick != "Backflip"){
                yield return StartCoroutine(ShowPanel("Backflip x 2:\n\nGood job but that wasn't a Backflip!",true));
                yield break;
            }
            yield return new WaitUntil(() => root.transform.position.y > 1 || failed);
            yield return StartCoroutine(WaitForContact());
            yield return new WaitForSeconds(.1f);
            if(failed){
                
                yield return StartCoroutine(ShowPanel("Backflip x 2:\n\nTry landing on your feet, you can do it! It's all about timing. \nIf you are having trouble, press the \"Previous\" button, to go back to the last step.",true));
                yield break;
            }
            
            if(scoreKeeper.lastTrick != "Backflip"){
                yield return StartCoroutine(ShowPanel("Backflip x 2:\n\nGood job but that wasn't a Backflip!",true));
                yield break;
            }
            if(scoreKeeper.lastTrick == "Backflip"){
                yield return StartCoroutine(ShowPanel("Backflip x 2:\n\nNice one, champ!"));
                Loader.Instance.tutorial = 5;
                Loader.Instance.loadScene("current");
                yield break;
            }
        }
        if(Loader.Instance.tutorial == 5)
        {
            // Stages 5 and 6 start the player higher, at 1.75, with the step cube shown, and the
            // height thresholds here are 1.5 and 1.3.
            player.transform.position = new Vector3(0,1.75f,0);
            StepCube.SetActive(true);
            input.TriggerEnabled(new string[]{"left","right","tuck"},false);

            yield return StartCoroutine(ShowPanel("Double-Backflip:\n\nNext up: Double-Backflip."));

            Time.timeScale = .5f;
            yield return new WaitUntil(() => root.position.y <= 1.5f);
            // show pause screen with instruction
            Time.timeScale = 0f;
            back.SetActive(true);
            back.transform.Find("Description").GetComponent<Text>().text = "Press and hold the \"Back\" button to initiate the backflip";

            input.TriggerEnabled(new string[]{"left"},true);
            input.backDown += Continue;
            yield return StartCoroutine(WaitForNext());
            input.backDown -= Continue;

            back.SetActive(false);
            Time.timeScale = .5f;

            yield return new WaitUntil(() => (root.position.y > 1.3f && root.GetComponent<Rigidbody>().velocity.y > 0) || failed);
            // show pause to show next instruction
            Time.timeScale = 0f;
            if(failed){
                
                yield return StartCoroutine(ShowPanel("Double-Backflip:\n\nAlmost.. Remember to hold the buttons and not just tap it.",true));
                yield break;
            }

            tuck.SetActive(true);
            tuck.transform.Find("Description").GetComponent<Text>().text = "Press and hold the \"Tuck\" button to assume a tucked position.";   

            // Tuck is taught as a press and then a release: Continue is bound to flipDown first
            // and, after 0.4 scaled seconds of spin, to flipUp.
            input.TriggerEnabled(new string[]{"tuck"},true);
            input.flipDown += Continue;
            yield return StartCoroutine(WaitForNext());
            input.flipDown -= Continue;

            tuck.SetActive(false);
            Time.timeScale = .5f;
            yield return new WaitForSeconds(0.4f);
            tuck.SetActive(true);
            tuck.transform.Find("Description").GetComponent<Text>().text = "Release the \"Tuck\" button to prepare for landing.";   
            
            // Time stops while the release hint waits; letting go of the tuck button raises
            // flipUp, which continues the tutorial.
            Time.timeScale = 0;
            
            input.flipUp += Continue;
            yield return StartCoroutine(WaitForNext());
            input.flipUp -= Continue;
            
            tuck.SetActive(false);
            Time.timeScale = .5f;
            yield return StartCoroutine(WaitForContact());
            yield return new WaitForSeconds(.1f);
            
            if(failed){
                
                yield return StartCoroutine(ShowPanel("Double-Backflip:\n\nAlmost.. Remember to hold the buttons and not just tap it.",true));
                yield break;
            }
            yield return StartCoroutine(ShowPanel("Double-Backflip:\n\nWell Done! Now try it on your own."));
            input.EnableAll();

            Loader.Instance.tutorial = 6;
            Loader.Instance.loadScene("current");
        }
        if(Loader.Instance.tutorial == 6)
        {
            player.transform.position = new Vector3(0,1.75f,0);
            StepCube.SetActive(true);
            Time.timeScale = 0.5f;
            yield return StartCoroutine(WaitForContact());

            yield return new WaitUntil(() => root.transform.position.y > 1 || failed);
            yield return StartCoroutine(WaitForContact());
            yield return new WaitForSeconds(.1f);
            if(failed){
                
                yield return StartCoroutine(ShowPanel("Double-Backflip:\n\nTry landing on your feet, you can do it! It's all about timing. \nIf you are having trouble, press the \"Previous\" button, to go back to the last step.",true));
                yield break;
            }
            
            // Only the trick name "Double-Backflip" passes stage 6.
            if(scoreKeeper.lastTrick == "Double-Backflip"){
                yield return StartCoroutine(ShowPanel("Double-Backflip:\n\nAmazing!"));
                Loader.Instance.tutorial = 7;
                Loader.Instance.loadScene("current");
                yield break;
            }
            yield return StartCoroutine(ShowPanel("Double-Backflip:\n\nGood job but that wasn't a Double-Backflip!",true));
            yield break;
        }
        if(Loader.Instance.tutorial == 7)
        {
            // The canvas is found by name, and the Previous and Skip buttons are hidden in this
            // last stage.
            Transform canvas = GameObject.Find("Canvas").transform;
            canvas.Find("Previous").gameObject.SetActive(false);
            canvas.Find("Skip").gameObject.SetActive(false);
            // set green finish cube

            finishCube.SetActive(true);
            
            yield return StartCoroutine(ShowPanel("Finish:\n\nThe goal of each level in this game is to reach the green finish block. You get points based on your time, score and combo-length. You can unlock stars by getting a certain number of points. You need stars to unlock new levels."));
            yield return StartCoroutine(ShowPanel("Finish:\n\nTry to reach the green finish block to complete this tutorial!"));
           
            // The routine ends here with the game at half speed, and no further stage number is
            // set.
            Time.timeScale = .5f;
            
        }
    }

    public void Continue(){
        next = true;
    }

    public void Contact(){
        contact = true;
    }

    private void Failed(){
        failed = true;
    }

    /// <summary>
    /// Back stops at stage 0 and Skip at stage 7. Both reload the scene, so the routine restarts at
    /// the new stage.
    /// </summary>
    public void Back(){
        if(Loader.Instance.tutorial > 0){
            Loader.Instance.tutorial--;
        }
        Loader.Instance.loadScene("current");
    }
    public void Skip(){
        if(Loader.Instance.tutorial < 7){
            Loader.Instance.tutorial++;
        }
        
        Loader.Instance.loadScene("current");
    }

    /// <summary>
    /// Consumes a single Continue by clearing next, so the next wait needs a fresh press.
    /// </summary>
    private IEnumerator WaitForNext(){
        yield return new WaitUntil(() => next);
        next = false;
    }

    /// <summary>
    /// Both flags are cleared first, so only a landing or crash after this point ends the wait.
    /// </summary>
    private IEnumerator WaitForContact(){
        contact = false;
        failed = false;
        yield return new WaitUntil(() => contact || failed);
        
    }

    private IEnumerator WaitForAction(System.Action action){
        GetComponent<PlayerInput>().backDown += Continue;
        Debug.Log("sdd");
        yield return new WaitUntil(() => next);
        next = false;
        action -= Continue;
        
    }
    /// <summary>
    /// Stops time, shows the message, and waits for Continue. next and failed are cleared first, so
    /// neither a leftover press nor an earlier crash counts. timeScale stays at 0 afterwards, and
    /// the caller sets it again. With reload set, the scene reloads with the stage number
    /// unchanged, which repeats the current stage.
    /// </summary>
    private IEnumerator ShowPanel(string message, bool reload = false)
    {
        Time.timeScale = 0f;
        panel.gameObject.SetActive(true);
        text.text = message;
        next = false;
        failed = false;
        yield return new WaitUntil(() => next);
        next = false;
        panel.gameObject.SetActive(false);
        if(reload){
            Loader.Instance.loadScene("current");
        }
    }
}
