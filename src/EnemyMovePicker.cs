/*
 * Drives an AttackPatternPlayer for an enemy. Start wires a private InputToken, the MobileEnemy
 * and the Animator into it, and finds the PlatformingController as the target. Every twelfth
 * physics step, when not attacking or flinching and on camera, it faces the player and plays a
 * pattern chosen from the MoveOptions whose Valid check passes. Between attacks, grounded
 * horizontal momentum decays by 20% per step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AttackPatternPlayer), typeof(MobileEnemy))]
public class EnemyMovePicker : MonoBehaviour
{
    AttackPatternPlayer attackPlayer;
    MobileEnemy mobile;
    Mobile player;

    public MoveOption[] MovementOptions;

    InputToken token = new InputToken();

    void Start()
    {
        attackPlayer = GetComponent<AttackPatternPlayer>();
        mobile = GetComponent<MobileEnemy>();
        attackPlayer.InputToken = token;
        attackPlayer.Mobile = mobile;
        attackPlayer.Animator = GetComponent<Animator>();
        player = FindObjectOfType<PlatformingController>();
    }

    int frameCount;
    void FixedUpdate()
    {
        // Fires on steps 1, 13, 25 and so on.
        if (++frameCount % 12 == 1 && !attackPlayer.Attacking && !mobile.Flinching)
        {
            if (UsefulShit.OnCamera(transform))
            {
                mobile.LookAtPlayer = true;
                var pattern = PickMove();
                if (pattern != null)
                {
                    attackPlayer.StartAnimation(pattern);
                }
            }
        }

        if (!attackPlayer.Attacking && mobile.Grounded)
        {
            mobile.HMomentum *= 0.8f;
        }
    }

    AttackPattern PickMove()
    {
        List<AttackPattern> attacks = new List<AttackPattern>();

        foreach (var move in MovementOptions)
        {
            if (move.Valid(mobile, player))
            {
                attacks.Add(move.AttackPattern);
            }
        }

        if (attacks.Count > 0)
        {
            // The integer Range excludes its upper bound, so each valid entry is equally likely;
            // listing an option twice doubles its weight.
            return attacks[UnityEngine.Random.Range(0, attacks.Count)];
        }
        else
        {
            return null;
        }
    }
}
