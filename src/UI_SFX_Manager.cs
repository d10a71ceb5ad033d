/*
 * Plays each interface and affirmation sound as a one-shot on a single shared AudioSource, behind
 * a mute flag. Start loads the flag from PlayerPrefsManager. ToggleSfx flips the flag and writes
 * it back at once. Every public play method hands one serialized clip to play, which checks the
 * flag at the moment of the call.
 */
using UnityEngine;

/// <summary>
/// Plays the interface sounds once each through one AudioSource, unless sound effects are muted.
/// </summary>
public class UI_SFX_Manager : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;

    [Header("UI Sounds")]
    [SerializeField] private AudioClip elevatorClip;
    [SerializeField] private AudioClip groundFloorMenuClip;
    [SerializeField] private AudioClip idleCashBoostedClip;
    [SerializeField] private AudioClip newFloorFinishClip;
    [SerializeField] private AudioClip standardClickClip;
    [SerializeField] private AudioClip upgradeBonusClip;
    [SerializeField] private AudioClip managerBoostActivationClip;
    [SerializeField] private AudioClip managerOverviewClip;
    [SerializeField] private AudioClip negativeClip;
    [SerializeField] private AudioClip floorConstructionClip;

    /// <summary>
    /// 21 clips in GUI_Handler's affirmative signal order: Accomplished, Amazing, Brilliant,
    /// Excellent, Fabulous, Factorytastic, Gorgeous, Impressive, Incredible, Legendary, Magnificent,
    /// Marvellous, Outstanding, Perfect, Phenomenal, Savage, Spectacular, Splendid, Superawesome,
    /// ToTheMoon, Wonderful.
    /// </summary>
    [Header("Affirmation Sounds")]
    [SerializeField] private AudioClip[] affirmationClips;

    private bool m_muted;

    /// <summary>
    /// Until Start runs, m_muted keeps its default of false, so a play call made before then sounds
    /// even when the stored setting is off.
    /// </summary>
    private void Start()
    {
        // The stored toggle means "sound on", so it is inverted into a mute flag: a stored true
        // gives m_muted false.
        m_muted = !PlayerPrefsManager.getSfxToggle();
    }

    public void ToggleSfx()
    {
        // The flipped value is saved right away and inverted back to the "sound on" meaning, so
        // the next Start restores the same state.
        m_muted = !m_muted;
        PlayerPrefsManager.setSfxToggle(!m_muted);
    }

    public bool isMuted()
    {
        return m_muted;
    }

    public void GUI_PlayElevator() { play(elevatorClip); }
    public void GUI_PlayGroundFloorMenu() { play(groundFloorMenuClip); }
    public void GUI_PlayIdleCashBoostedSfx() { play(idleCashBoostedClip); }
    public void GUI_PlayNewFloorFinish() { play(newFloorFinishClip); }
    public void GUI_PlayStandardClickSfx() { play(standardClickClip); }
    public void GUI_PlayUpgradeBonusSfx() { play(upgradeBonusClip); }
    public void GUI_PlayManagerBoostActivation() { play(managerBoostActivationClip); }
    public void GUI_PlayManagerOverview() { play(managerOverviewClip); }
    public void playNegativeSfx() { play(negativeClip); }
    public void playFloorConstruction() { play(floorConstructionClip); }

    /// <summary>
    /// Each method reads a fixed slot of affirmationClips, so the Inspector array must keep that
    /// order. An array of 20 clips breaks only playWonderfulSfx, which throws
    /// IndexOutOfRangeException.
    /// </summary>
    public void playAccomplishedSfx() { play(affirmationClips[0]); }
    public void playAmazingSfx() { play(affirmationClips[1]); }
    public void playBrilliantSfx() { play(affirmationClips[2]); }
    public void playExcellentSfx() { play(affirmationClips[3]); }
    public void playFabulousSfx() { play(affirmationClips[4]); }
    public void playFactorytasticSfx() { play(affirmationClips[5]); }
    public void playGorgeousSfx() { play(affirmationClips[6]); }
    public void playImpressiveSfx() { play(affirmationClips[7]); }
    public void playIncredibleSfx() { play(affirmationClips[8]); }
    public void playLegendarySfx() { play(affirmationClips[9]); }
    public void playMagnificentSfx() { play(affirmationClips[10]); }
    public void playMarvellousSfx() { play(affirmationClips[11]); }
    public void playOutstandingSfx() { play(affirmationClips[12]); }
    public void playPerfectSfx() { play(affirmationClips[13]); }
    public void playPhenomenalSfx() { play(affirmationClips[14]); }
    public void playSavageSfx() { play(affirmationClips[15]); }
    public void playSpectacularSfx() { play(affirmationClips[16]); }
    public void playSplendidSfx() { play(affirmationClips[17]); }
    public void playSuperawesomeSfx() { play(affirmationClips[18]); }
    public void playToTheMoonSfx() { play(affirmationClips[19]); }
    public void playWonderfulSfx() { play(affirmationClips[20]); }

    private void play(AudioClip clip)
    {
        // The flag is checked only when a sound starts, so muting does not cut off a one-shot that
        // is already playing.
        if (!m_muted)
        {
            // PlayOneShot layers the clip over any sound already on the source instead of
            // replacing it, so rapid clicks overlap.
            audioSource.PlayOneShot(clip);
        }
    }
}
