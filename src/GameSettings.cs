/*
 * Holds inspector-set tuning: weighted ball values, sprites and sounds looked up by name, and the
 * bounds for the reward threshold.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class BallParams
{
    public int number;
    /// <summary>
    /// Weight in percent, read by Game.RandomizeNumber as a cumulative interval.
    /// </summary>
    public float rate;
}

[Serializable]
public class SFX
{
    public string name;
    public AudioClip audioClip;
}

public class GameSettings : MonoBehaviour
{
    public const float k_DeathHeight = 4f;

    public List<BallParams> ballParams;
    public List<Sprite> ballSprites;
    public List<SFX> sfx;
    public PhysicMaterial physicMaterial;

    public int minRedEnvelopeCombineTimes = 5;
    public int maxRedEnvelopeCombineTimes = 8;

    public Sprite GetSpriteByNumber(int number)
    {
        // Matches each sprite's asset name to the number's decimal text, so 128 needs a sprite
        // named 128; with no match the result is null.
        return ballSprites.Find(obj => obj.name == number.ToString());
    }

    public AudioClip GetSFX(string name)
    {
        return sfx.Find(obj => obj.name == name).audioClip;
    }
}
