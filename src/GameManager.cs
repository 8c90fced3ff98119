/*
 * Keeps the player's lasting data as static properties over PlayerPrefs: the score total, best
 * score, audio and vibration switches, item counts and a generated user name. Every read and write
 * goes straight to stored preferences. Getters for keys that may be missing write a default first,
 * and Awake seeds settings only on the first run.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    public static int Score
    {
        get
        {
            return PlayerPrefs.GetInt("Score");
        }
        set
        {
            PlayerPrefs.SetInt("Score", value);
        }
    }

    public static int Best
    {
        get
        {
            return PlayerPrefs.GetInt("Best");
        }
        set
        {
            PlayerPrefs.SetInt("Best", value);
        }
    }

    public static bool SoundOn
    {
        get
        {
            // The three switches default to on: a missing key is written as true before it is
            // read.
            if (!PlayerPrefs.HasKey("SoundOn"))
            {
                SoundOn = true;
            }
            return PlayerPrefs.GetInt("SoundOn") == 1;
        }
        set
        {
            PlayerPrefs.SetInt("SoundOn", value ? 1 : 0);
        }
    }

    public static bool MusicOn
    {
        get
        {
            if (!PlayerPrefs.HasKey("MusicOn"))
            {
                MusicOn = true;
            }
            return PlayerPrefs.GetInt("MusicOn") == 1;
        }
        set
        {
            PlayerPrefs.SetInt("MusicOn", value ? 1 : 0);
        }
    }

    public static bool VibrateOn
    {
        get
        {
            if (!PlayerPrefs.HasKey("VibrateOn"))
            {
                VibrateOn = true;
            }
            return PlayerPrefs.GetInt("VibrateOn") == 1;
        }
        set
        {
            PlayerPrefs.SetInt("VibrateOn", value ? 1 : 0);
        }
    }

    public static int ColorfulBallAmount
    {
        get
        {
            // A new player starts with one colourful ball and no hammers.
            if (!PlayerPrefs.HasKey("ColorfulBallAmount"))
            {
                PlayerPrefs.SetInt("ColorfulBallAmount", 1);
            }
            return PlayerPrefs.GetInt("ColorfulBallAmount");
        }
        set
        {
            PlayerPrefs.SetInt("ColorfulBallAmount", value);
        }
    }

    public static int HammerAmount
    {
        get
        {
            if (!PlayerPrefs.HasKey("HammerAmount"))
            {
                PlayerPrefs.SetInt("HammerAmount", 0);
            }
            return PlayerPrefs.GetInt("HammerAmount");
        }
        set
        {
            PlayerPrefs.SetInt("HammerAmount", value);
        }
    }

    public static string LocalUserName
    {
        get
        {
            if(!PlayerPrefs.HasKey("LocalUserName"))
            {
                // A random name is generated once and stored, so later reads return the same name.
                PlayerPrefs.SetString("LocalUserName", Utils.GetRandomUserName());
            }
            return PlayerPrefs.GetString("LocalUserName");
        }
    }

    private void Awake()
    {
        var key = "v1.0";
        // The marker key is written once, and its presence means first-run setup has already
        // happened.
        if (!PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetInt(key, 0);
            InitForFirstTime();
        }
    }

    private void InitForFirstTime()
    {
        SoundOn = true;
        MusicOn = true;
    }

    public void RemovePlayerPrefs()
    {
        // Clears every key including the marker, so the next Awake runs first-run setup again and
        // each getter rewrites its default.
        PlayerPrefs.DeleteAll();
    }
}
