/*
 * Fills the attached UI Text with the localized string for id, both when first started and each
 * time the object is re-enabled.
 */
using UnityEngine;

public class LanguageScript : MonoBehaviour {

    public string id;
    private void OnEnable() => ChangeLanguage();
    private void Start() => ChangeLanguage();

    public void ChangeLanguage() => GetComponent<UnityEngine.UI.Text>().text = OptionsScript.GetLocalization(id);
}
