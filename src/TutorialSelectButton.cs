/*
 * List button that shows a tutorial title and, when clicked, opens the tutorial at the index given
 * in Init.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;

public class TutorialSelectButton : MonoBehaviour {

    [SerializeField]
    protected Text text;

    protected int index;


    public void Init (string name, int i) {
        text.text = name;

        index = i;
    }

    public void OnClick () {
        TutorialSceneManager.Instance.EnterContentsScene (index);
    }
}
