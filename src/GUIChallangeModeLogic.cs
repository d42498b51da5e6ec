using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The challenge prompt shown in an activation zone, and the end of a circuit being played.
/// </summary>
public class GUIChallangeModeLogic : MonoBehaviour
{
    public CrashableChallangeManager crashableChallengeManager;
    public RadarChallangeManager radarManager;

    // Prompt of the challenge in zone, with its circuit name and resume.
    public GameObject challangePrompt;
    public UILabel circuitNameLabel;
    public UILabel resumeLabel;

    // Scores of the Radar and Crashable circuit being played.
    public float totalSpeed;
    public int totalCrashables;

    private Challange _promptChallange;
    private ChallangeCircuit _promptCircuit;
    private Challange _leavingChallange;
    private float _circuitLoadedTime;

    private void Start()
    {
        // Times a Trial from the end of its circuit's load.
        ChallangeModeManager challangeModeManager = MySingleton<Manager>.Instance.challangeModeManager;
        if (challangeModeManager == null) return;

        Challange[] challanges = challangeModeManager.challanges;

        for (int i = 0; i < challanges.Length; i++)
        {
            for (int j = 0; j < challanges[i].circuits.Length; j++)
            {
                challanges[i].circuits[j].OnEnteredEvent += OnCircuitLoaded;
            }
        }
    }

    private void OnCircuitLoaded(ChallangeCircuit circuit)
    {
        _circuitLoadedTime = Time.time;
    }

    public void UpdateChallangeMode()
    {
        Challange challange = MySingleton<Manager>.Instance.challangeModeManager.GetChallangeInActivationZone();
        List<ChallangeCircuit> circuits = (challange != null) ? challange.GetCircuitsInActivationZone() : null;

        if (circuits == null || circuits.Count == 0)
        {
            _promptChallange = null;
            _promptCircuit = null;
            NGUITools.SetActive(challangePrompt, false);
            return;
        }

        _promptChallange = challange;
        _promptCircuit = circuits[0];

        circuitNameLabel.text = challange.GetCircuitName(_promptCircuit);
        resumeLabel.text = challange.GetResume();
        NGUITools.SetActive(challangePrompt, true);
    }

    // Play button of the prompt.
    public void OnPlayCircuit()
    {
        if (_promptCircuit == null) return;

        _promptChallange.PlayCircuit(_promptCircuit);
        this.UpdateChallangeMode();
    }

    public void OnPassThroughAllCheckpoint(CheckpointScript checkpoint)
    {
        Challange challange = this.GetPlayedChallange();

        if (challange == null || challange == _leavingChallange) return;

        switch (challange.type)
        {
            case ChallangeType.Trial:
                float elapsedTime = Time.time - _circuitLoadedTime;
                challange.SaveCurrentCircuitPlayerPrefs(elapsedTime);
                challange.ShareCurrentCircuitScoreLeaderboardTime(elapsedTime);
                break;

            case ChallangeType.Radar:
                challange.SaveRadarsScorePlayerPrefs(totalSpeed);
                challange.ShareCurrentCircuitScoreLeaderboardSpeed(totalSpeed);
                break;

            case ChallangeType.Crashable:
                challange.SaveCrashableScorePlayerPrefs(totalCrashables);
                challange.ShareCurrentCircuitScoreLeaderboardCrashables(totalCrashables);
                break;
        }

        StartCoroutine(this.LeaveCircuitAfterShare(challange));
    }

    /// <summary>
    /// The share waits a frame and then reads the current circuit, so the circuit is left two frames
    /// later, once the score has been posted.
    /// </summary>
    private IEnumerator LeaveCircuitAfterShare(Challange challange)
    {
        _leavingChallange = challange;

        yield return null;
        yield return null;

        _leavingChallange = null;
        challange.LeaveCircuit();
    }

    private Challange GetPlayedChallange()
    {
        Challange[] challanges = MySingleton<Manager>.Instance.challangeModeManager.challanges;

        for (int i = 0; i < challanges.Length; i++)
        {
            if (challanges[i].IsInCircuit())
            {
                return challanges[i];
            }
        }

        return null;
    }

    public void ResetRadarValues()
    {
        totalSpeed = 0;
    }

    public void ResetCrashablesValues()
    {
        totalCrashables = 0;
    }
}
