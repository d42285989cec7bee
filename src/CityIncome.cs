using UnityEngine;
using UnityEngine.UI;

public class CityIncome : MonoBehaviour {

	[SerializeField]
	protected Text[]		incomeTexts;
	[SerializeField]
	protected GameFieldController	gameField;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		for(int i=0; i<4; ++i) {
			incomeTexts[i].text	= gameField.Incomes[i].ToString();
		}
	}
}
