/*
 * Loads saved times when the main menu opens, then shows a random background with a matching title
 * color.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuScript : MonoBehaviour {

    [SerializeField] private Image background;
    [SerializeField] private Sprite[] images;
    [SerializeField] private Text title;
    [SerializeField] private Button playReturnButton;
    [SerializeField] private Button optionsReturnButton;

    /// <summary>
    /// Awake runs before any Start, so saved times are ready for the menu scripts.
    /// </summary>
    private void Awake() => SavingScript.LoadTimes();

    private void Start() {
        // The integer Random.Range excludes its maximum, so every sprite index can be chosen.
        int rand = Random.Range(0, images.Length);
        background.sprite = images[rand];
        // Only indices 0 to 2 recolor the title. Any other index keeps its current color.
        switch (rand) {
            case 0:
                title.color = new Color(1f, 0.5f, 0f);
                break;
            case 1:
                title.color = Color.red;
                break;
            case 2:
                title.color = Color.blue;
                break;
        }
    }
}
