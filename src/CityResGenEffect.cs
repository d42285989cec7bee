/*
 * Restarts a countdown whenever enabled and deactivates itself at zero; Set relies on Awake having
 * cached the Text.
 */
using UnityEngine;
using UnityEngine.UI ;

public class CityResGenEffect : MonoBehaviour {
   const float cLifeTime = 1.5f ;
   float lifeTimer ;
   Text text ;

   public void Set(string str, Color c) {
      text.text = str ;
      text.color = c;
   }

   void Awake () {
      text = GetComponent<Text> ();
   }

   /// <summary>
   /// Runs on every reactivation, so a reused object gets a fresh countdown.
   /// </summary>
   void OnEnable() {
      lifeTimer = cLifeTime ;
   }

   void Update () {
      lifeTimer -= Time.deltaTime ;
      if( lifeTimer <= 0 ) {
         gameObject.SetActive(false);
      }
   }
}
