/*
 * Asset naming an attack's frame data and the follow-up patterns it can cancel into once a hit
 * lands.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Attack Pattern", menuName = "Attack Pattern")]
[System.Serializable]
public class AttackPattern : ScriptableObject
{
    public FrameData FrameData;
    public FrameData AirVariant;
    public bool jumpCancel;
    public bool AirOkay;

    public AttackPattern NeutralCancel;
    public AttackPattern CrouchCancel;
    public AttackPattern DPCancel;
    public AttackPattern BackRollCancel;
}
