/*
 * Streams sections of the level on and off as the player touches named triggers. Which side route
 * was taken is remembered in leftPart, and Checkpoint4 reads it to swap the matching pair of
 * parts.
 */
using UnityEngine;

public class LevelTwoScript : MonoBehaviour {
    [SerializeField] private GameObject start, middle, leftSide, rightSide, betweenStartAndMid,
        lastPartBeforeFinish, finish;
    [SerializeField] private GameObject[] parts;
    private bool leftPart;

    private void OnTriggerEnter(Collider other) {
        switch (other.name) {
            case "LeftTrigger": 
                // The flag is only read at Checkpoint4. If neither side trigger was hit first,
                // false leads to the right-side branch.
                leftPart = true; 
                leftSide.SetActive(true);
                break;
            case "RightTrigger":
                leftPart = false; 
                rightSide.SetActive(true); 
                break;

            case "MiddleTrigger": 
                // Sets the RespawnScript singleton's index to 3 on reaching the middle.
                RespawnScript.Instance.index = 3; 
                middle.SetActive(true);
                lastPartBeforeFinish.SetActive(true);
                start.SetActive(false);
                break;
            case "Checkpoint4": 
                betweenStartAndMid.SetActive(false);
                // Left route swaps parts 0 for 1; right route swaps 2 for 3.
                if (leftPart) { 
                    parts[0].SetActive(false); 
                    parts[1].SetActive(true); 
                }
                else { 
                    parts[2].SetActive(false); 
                    parts[3].SetActive(true); 
                }
                break;

            case "Checkpoint5":
                finish.SetActive(true);
                middle.SetActive(false);
                break;
        }
    }
}
