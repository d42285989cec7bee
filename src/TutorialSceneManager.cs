/*
 * Runs the tutorial browser: a select panel lists one button per title, and choosing one slides in
 * a contents panel with only that tutorial's object active. Entering and leaving each panel
 * updates the scene state, so the back key steps from contents to the list and from the list to
 * the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;


public class TutorialSceneManager : SingletonMonoBehaviour<TutorialSceneManager> {

    [SerializeField]
    protected SlideInSceneObjController contentsSceneObj;

    [SerializeField]
    protected SlideInSceneObjController selectSceneObj;

    [SerializeField]
    protected GameObject selectButtonPrefab;

    [SerializeField]
    protected Transform selectButtonsRoot;

    [SerializeField]
    protected GameObject[] tutorials;

    /// <summary>
    /// Text keys for the button titles; the position of each key becomes the button's index and
    /// must match the same position in tutorials.
    /// </summary>
    protected string[] tutorialNames = {
        "1550",
        "1551",
        "1552",
        "1553",
        "1557",
        "1554",
        "1555",
        "1556"
    };

    protected bool isLoaded = false;


    protected void Start () {
        contentsSceneObj.Init (false, false, false);
        selectSceneObj.Init (false, false, false);
    }

    protected void clear () {
        foreach (var tutorial in tutorials) {
            tutorial.SetActive (false);
        }
    }

    public void ShowTutorial (int index) {
        // clear hides every tutorial first, so only the chosen one is visible.
        clear ();
        tutorials [index].SetActive (true);
    }


    public void ShowTutorialFromInstruction (int index) {
        clear ();
        tutorials [index].SetActive (true);
    }

    void create (string name, int index) {
        var prefab = Instantiate (selectButtonPrefab);
        prefab.transform.SetParent (selectButtonsRoot);
        // Reparenting keeps the world scale, so the local scale is reset to one after SetParent.
        prefab.transform.localScale = Vector3.one;
        prefab.GetComponent<TutorialSelectButton> ().Init (name, index);
    }

    [ContextMenu("EnterScene")]
    public void EnterSelectScene () {
        SystemManager.Instance.ChangeScene (EScene.tutorial);
        SoundManager.Instance.PlaySe ("click");

        // Buttons are built once per instance, with titles translated at that first entry.
        if (!isLoaded) {
            int i = 0;
            foreach (var name in tutorialNames) {
                var fullName = TranslateManager.Instance.GetText (name);
                create (fullName, i++);
            }

            isLoaded = true;
        }

        selectSceneObj.SlideIn ();
    }

    public void ExitSelectScene () {
        SystemManager.Instance.ChangeScene (EScene.menu);
        SoundManager.Instance.PlaySe ("rotate");
        selectSceneObj.SlideOut ();
    }


    public void EnterContentsScene (int index) {
        SystemManager.Instance.ChangeScene (EScene.tutorialContents);
        SoundManager.Instance.PlaySe ("click");

        ShowTutorial (index);

        contentsSceneObj.SlideIn ();
    }

    public void ExitContentsScene () {
        SystemManager.Instance.ChangeScene (EScene.tutorial);
        SoundManager.Instance.PlaySe ("rotate");
        contentsSceneObj.SlideOut ();
    }
}
