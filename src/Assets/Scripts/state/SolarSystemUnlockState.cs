/*
 * Runs after a level ends: it resumes the scene, hides the chrono and unlocks every solar system
 * whose star requirement is now met. It then waits for all notification popups to clear, plays a
 * success or failure voice once, and counts down before switching the scene's state machine to the
 * summary state.
 */
using UnityEngine;

public class SolarSystemUnlockState : State
{
    private GameScene m_scene;
    private int timer;
    private HSound missionsound;
    private bool m_missionSoundAlreadyPlayed = false;

    public SolarSystemUnlockState()
    {
    }

    public override void enter(IStatedObject _parent)
    {
        m_scene = Main.m_gameScene;
        m_scene.removeDarkOverlay();
        m_scene.resumeGame();
        // Reset on each entry so the voice plays once per visit.
        m_missionSoundAlreadyPlayed = false;
        Main.m_soundEngine.removeAllSoundsWithTag("blackhole");

        m_scene.GameChrono.hide();

        // Counted down only in frames with no popups, so the summary follows 36 such frames.
        timer = 35;

        // Unlock Solar System 
        // attention commencer a 1 pour eviter le premier jeu : galaxy 0 solarsystem 0
        for (int iSolarSystem = 1; iSolarSystem < SolarSystems.systems.Length; iSolarSystem++)
        {
            // Uneloked bonus for special solar system.
            // Control needed star count is enougth
            // And control with pref data for Uneloked
            SolarSystem the_solarSystem = SolarSystems.systems[iSolarSystem];
            // Systems with no star requirement are skipped, and the stored flag (0 when the key is
            // absent) keeps each unlock from repeating.
            if ( the_solarSystem.neededStarCount > 0 && the_solarSystem.neededStarCount <= Options.stat_starCount && PlayerPrefs.GetInt("SolarSystemUnlocked" + iSolarSystem) == 0 )
            {

                // A notification appears only for systems above the currently selected one.
                if (Main.selectedSolarSystem < iSolarSystem)
                {
                    // Notification
                    UiNotifications.addLevelUnlockNotification(Strings.get(StringID.UNLOCK_TITLE_NEW_SYSTEM), iSolarSystem);
                }

                // Write new pref for this solarSystem
                PlayerPrefs.SetInt("SolarSystemUnlocked" + iSolarSystem,1);
            }
        }
    }

    public override void execute()
	{
        m_scene.m_gameCamera.FollowFlyingRabbit();

        if (UiNotifications.popupQueueItems == 0 && !UiNotifications.popupOnScreen)
        {
            if (!m_missionSoundAlreadyPlayed)
            {
                if (m_scene.m_lastMissionSucceeded)
                {
                    // Range(0, 2) yields 0 or 1, picking VOIX_YAY_01 or the next value.
                    missionsound = HSound.VOIX_YAY_01 + UnityEngine.Random.Range(0, 2);
                }
                else
                {
                    missionsound = HSound.VOIX_OH_01;
                }
                Main.m_soundEngine.playSound(AudioStorage.get(missionsound), 1f, false);
                m_missionSoundAlreadyPlayed = true;
            }
            timer--;
            if (timer < 0)
            {
                m_scene.m_stateMachine.changeState(m_scene.state_summary);
            }
        }
	}

    public override void exit()
    {
    }
}
