/*
 * Draws the special-abilities label and up to four power icons with immediate-mode GUI. The icon
 * count follows the spawned player's specialsLeft, capped at four, and four are shown while no
 * player exists. Pressing Z while a boss is present makes an overlay on the icons pulse briefly,
 * and the pulse stops early once the boss is gone.
 */
using UnityEngine;
using System.Collections;

public class SpecialPowersGUI : MonoBehaviour {

    public GUIStyleAsset textStyle;

    public PlayerSpawner spawner;
    private RoadTraveller _player;
    
    private static string _SPECIAL_ICON = "SpecialIcon_{index}";
    private static string _SPECIAL_TEXT = "SpecialBaseText";
    private Rect _specialTextRect;
    public Texture2D specialIcon;
    public Texture2D specialIconOverlay;
    
    private float alpha;
    
    private void Update() {

        // The player is taken from the spawner once it exists, and the reference is then kept.
        if (!_player) {
            _player = spawner.instance;
        }

        if(_player) {

            if(Input.GetKeyDown(KeyCode.Z) && _player.bossPresent && !blinking) {
                Blink();
            }

            if (!_player.bossPresent && blinking) {
                StopBlink();
            }
        }
    }

    private bool blinking;
    int _powersLeft = 4;

    public void Blink() {
        StartCoroutine("DoBlink");
        blinking = true;
    }

    public void StopBlink() {
        StopCoroutine("DoBlink");
        alpha = 0;
        blinking = false;
    }

    IEnumerator DoBlink() {
        Timer t = new Timer(.4f, true);
        while (t) {
            // The alpha is |sin(progress * 6)| * 0.8; for example, progress 0.26 gives about 0.8,
            // the peak.
            alpha = Mathf.Abs(Mathf.Sin(t.progress*6) * .8f);
            yield return null;
        }
        alpha = 0f;
        blinking = false;
    }

    void OnGUI() {

        _specialTextRect = Master2D.Rectangle(_SPECIAL_TEXT);
        TextUtils.LabelWithShadow(_specialTextRect, Localization.Translate("special_abilities"), textStyle);

        // The count is reset to four on every GUI pass, so the icons show four until a player
        // exists.
        _powersLeft = 4;

        if (spawner.instance) {
            _powersLeft = spawner.instance.specialsLeft;
        }
        

        if(_powersLeft > 4) {
            _powersLeft = 4;
        }


        for (int x = 1;x <= _powersLeft;x++) {
            // Icon rectangles are looked up by name, as SpecialIcon_1 through SpecialIcon_4.
            Rect sr = Master2D.Rectangle(_SPECIAL_ICON.Replace("{index}", x.ToString()));

            GUI.DrawTexture(sr, specialIcon);

            // The overlay is tinted with the blink alpha, and the color is reset afterward so
            // other GUI drawing is not tinted.
            GUI.color = new Color(1, 1, 1, alpha);

            GUI.DrawTexture(sr, specialIconOverlay);

            GUI.color = Color.white;
        }

        
    }


}
