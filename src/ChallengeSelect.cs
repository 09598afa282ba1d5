/*
 * Drives one challenge button in the challenge menu. Each frame, Update sets the button's lock
 * state, colors and label. A button with no parent unlocks once DataManager's challenge progress
 * reaches its index. A sub challenge unlocks when its parent's isCompleted is true, and takes its
 * main index from the parent chain. OpenInfoWindow loads the matching Challenge prefab from
 * Resources, records the chosen indices and challenge type in DataManager, and fills a newly
 * instantiated info panel with location, wave count and reward.
 */
using UnityEngine;

using UnityEngine.UI;

public class ChallengeSelect : MonoBehaviour {

    public GameObject parent;
    public int challengeIndex;
    public int mainParentIndex;
    public bool isCompleted;
    public bool isUnlocked;
    public bool isMainChallenge = true;
    [Space (10)]
    public Color completedChallengeColor;
    public Color uncompletedChallengeColor;
    [Space (10)]
    public GameObject iconLocked;
    public GameObject challangeInfoPanel;
    public Text text_challengeNumber;
    public Button button;
    
    void Awake () {
        // Completion is looked up once, by this object's name, and nothing in this class reads it
        // again. Sub buttons unlock from the parent's copy of this field.
        isCompleted = DataManager.IsChallengeComplete(gameObject.name);
    }

    void Update () {
        if(parent == null){
            //main challenge
            if(DataManager.GetChallengeProgress() < challengeIndex){
                // Progress below the index locks the button. For example, with progress 3,
                // challenge 4 shows only the lock icon, while challenges 1 to 3 show their number.
                isUnlocked = false;
                text_challengeNumber.gameObject.SetActive(false);
                iconLocked.SetActive(true);
            }else{
                isUnlocked = true;
                text_challengeNumber.gameObject.SetActive(true);
                iconLocked.SetActive(false);

                //completed challenge levels
                if(isCompleted){
                    button.GetComponent<Outline>().effectColor = completedChallengeColor;
                    text_challengeNumber.color = completedChallengeColor;
                }else{
                        button.GetComponent<Outline>().effectColor = uncompletedChallengeColor;
                        text_challengeNumber.color = uncompletedChallengeColor;
                    
                }
            }
            // A main challenge's label is just its index, for example "4".
            text_challengeNumber.text = "" + challengeIndex;
        }else{
            //sub challenge
            var item = parent.GetComponent<ChallengeSelect>();

            //unlocked when main challenge is completed
            if(item.isCompleted){
                // An unlocked sub challenge is recolored only when it is completed. Otherwise it
                // keeps the colors it already has.
                isUnlocked = true;
                //completed levels
                if(isCompleted){
                    button.GetComponent<Outline>().effectColor = completedChallengeColor;
                    text_challengeNumber.color = completedChallengeColor;
                }
                
            }else{
                isUnlocked = false;
            }
            
            // Sub buttons never show the lock icon. A locked one hides its label and the whole
            // button instead.
            iconLocked.SetActive(false);
            text_challengeNumber.gameObject.SetActive(isUnlocked);
            button.gameObject.SetActive(isUnlocked);

            // A parent that has its own parent is itself a sub challenge, so its mainParentIndex
            // is reused rather than its index. With main 2 and sub 3, the label reads "2 - 3".
            if(item.parent != null){
                mainParentIndex = item.mainParentIndex;
                text_challengeNumber.text = item.mainParentIndex + " - " +  challengeIndex;
            }else{
                mainParentIndex = item.challengeIndex;
                text_challengeNumber.text = mainParentIndex + " - " +  challengeIndex;
            }
        }
    }

    public void OpenInfoWindow(){
        if(isUnlocked){
            //load challenge file
            Challenge challenge;
            if(isMainChallenge){
                // A main challenge's prefab is found by index, for example
                // "Challenges/Challenge-5".
                GameObject challengeObject = Resources.Load("Challenges/Challenge-" + challengeIndex)as GameObject;
                challenge = challengeObject.GetComponent<Challenge>();
                
                //store challenge mission to load later on gameplay scene
                DataManager.SetChallengeIndex(challengeIndex);
            }else{
                // A sub challenge's path uses mainParentIndex, which only Update sets, for example
                // "Challenges/Challenge-2-3". Both the main and the side index are stored for the
                // gameplay scene.
                GameObject challengeObject = Resources.Load("Challenges/Challenge-" + mainParentIndex + "-" + challengeIndex)as GameObject;
                challenge = challengeObject.GetComponent<Challenge>();
                
                //store challenge mission to load later on gameplay scene
                DataManager.SetChallengeIndex(mainParentIndex);
                DataManager.SetSideChallengeIndex(challengeIndex);
            }

            if(parent == null){
                // The log format depends on whether a parent exists, while the branch above
                // depends on isMainChallenge.
                Debug.Log("Challenge-" + DataManager.GetChallengeIndex());
            }else{
                Debug.Log("Challenge-" + DataManager.GetChallengeIndex() + "-" + DataManager.GetSideChallengeIndex());
            }
            

            //Open challenge info panel
            GameObject panel = Instantiate(challangeInfoPanel);
            UIChallengeInfoPanel status = panel.GetComponent<UIChallengeInfoPanel>();
            status.AddChallenge(challenge);
            // Every challenge is shown with a cost of 1.
            status.SetCost(1);

            status.status_location.text = "" + challenge.sceneName;

            // With zero waves, only an error is logged, and the panel's wave text keeps whatever
            // it already held.
            if(challenge.waves.Length > 0){
                status.status_waves.text = "" + challenge.waves.Length;
            }else{
                Debug.LogError("Challenge cannot have 0 waves");
            }
            
            if(challenge.unlockable != null){
                // The reward's name is shown until DataManager reports that item as unlocked.
                if(!DataManager.IsItemUnlocked(challenge.unlockable.name)){
                    status.status_reward.text = "" + challenge.unlockable.name;
                }else{
                    status.status_reward.text = "Reward claimed!";
                }
            }else{
                status.status_reward.text = "- No reward";
            }

            

            //store challenge levels refer
            DataManager.SetChallengeType(isMainChallenge);
            // This is the same object name that Awake uses to look up completion.
            DataManager.SetCurrentChallengeLevel(gameObject.name);
        }
    }
}
