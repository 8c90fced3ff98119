/*
 * A settings panel that mirrors the GameManager music, sound and vibrate flags onto three
 * switches; each click flips one flag and redraws all three, and the other buttons quit the app or
 * close the panel.
 */
using UnityEngine;

public class SetupViewController : MonoBehaviour
{
    public SwitchBtn musicBtn;
    public SwitchBtn soundBtn;
    public SwitchBtn vibrateBtn;

    /// <summary>
    /// Syncs every switch from the current flags; Unity calls it on enable, and each toggle handler
    /// calls it again.
    /// </summary>
    void OnEnable()
    {
        if (GameManager.MusicOn)
        {
            musicBtn.On();
        }
        else
        {
            musicBtn.Off();
        }

        if (GameManager.SoundOn)
        {
            soundBtn.On();
        }
        else
        {
            soundBtn.Off();
        }

        if (GameManager.VibrateOn)
        {
            vibrateBtn.On();
        }
        else
        {
            vibrateBtn.Off();
        }
    }

    public void HandleOnClickMusicBtn()
    {
        GameManager.MusicOn = !GameManager.MusicOn;
        // Redraws by reusing OnEnable, which refreshes all three switches, not only this one.
        OnEnable();
    }

    public void HandleOnClickSoundBtn()
    {
        GameManager.SoundOn = !GameManager.SoundOn;
        OnEnable();
    }

    public void HandleOnClickVibrateBtn()
    {
        GameManager.VibrateOn = !GameManager.VibrateOn;
        OnEnable();
    }

    public void HandleOnClickQuit()
    {
        // Application.Quit has no effect in the editor.
        Application.Quit();
    }

    public void HandleOnClickCloseBtn()
    {
        FindObjectOfType<GameViewController>().ClosePanel();
    }
    
}
