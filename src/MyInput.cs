/*
 * Creates one InputToken at start and hands it to every IControllable on this object, then copies
 * Unity's input into it each frame. Axes below 0.3 magnitude are zeroed as a dead zone. Jump,
 * attack and special register only on the press frame, while block follows the held button. While
 * dialogue runs, direction is zeroed and buttons are skipped.
 */
using UnityEngine;

public class MyInput : MonoBehaviour
{
    public InputToken Token { get; private set; }

    void Start()
    {
        Token = new InputToken();
        // Only components present on this GameObject at Start receive the token.
        foreach (var c in GetComponents<IControllable>())
        {
            c.InputToken = Token;
        }
    }

    void Update()
    {
        if (DialogueUI.Running)
        {
            Token.SetDirection(Vector2.zero);
            return;
        }

        float threshold = 0.3f;
        float inHoz = Input.GetAxis("Horizontal");
        if (Mathf.Abs(inHoz) < threshold) inHoz = 0;

        float inVert = Input.GetAxis("Vertical");
        if (Mathf.Abs(inVert) < threshold) inVert = 0;
        Token.SetDirection(new Vector2(inHoz, inVert));

        if (Input.GetButtonDown("Jump"))
        {
            Token.PressJump();
        }

        if (Input.GetButtonDown("Fire1"))
        {
            Token.PressAttack();
        }

        if (Input.GetButtonDown("Fire3"))
        {
            Token.PressSpecial();
        }

        Token.HoldBlock = Input.GetButton("Fire2");
    }
}
