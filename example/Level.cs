// Plays the engine's part: builds the level, steps its physics and feeds keys as input.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Object = UnityEngine.Object;

public static class Level
{
    /// <summary>
    /// Twenty-five keys: ten right, a jump, then fourteen right; the last test expects them to
    /// reach the Finish and quit.
    /// </summary>
    public const string DefaultKeys = "ddddddddddwdddddddddddddd";
    public static GameObject player, block, trap;

    public static void Main(string[] args)
    {
        Build();
        Play(args.Length > 0 ? args[0] : DefaultKeys);
    }

    public static void Build()
    {
        GameObject.all.Clear();
        MonoBehaviour.invoked.Clear();
        MonoBehaviour.time = 0;
        Application.hasQuit = false;

        // Solid floor on layer 3, the bit that the ground mask 1 << 3 selects; its top edge is at
        // y = -0.5, which is where GroundCheck sits while the player stands at y = 0.
        GameObject floor = Make("Floor", 6, -1, false);
        floor.layer = 3;
        floor.GetComponent<Collider2D>().size = new Vector2(40, 1);

        player = Make("Player", 0, 0, false);
        player.AddComponent<Animator>();
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<AudioSource>();
        Player movement = player.AddComponent<Player>();
        movement.rb = player.AddComponent<Rigidbody2D>();
        movement.groundLayer = new LayerMask(1 << 3);
        movement.GroundCheck = new GameObject("GroundCheck").transform;
        movement.JumpSound = Clip("jump");
        movement.RunSound = Clip("run");
        PlayerCollisions collisions = player.AddComponent<PlayerCollisions>();
        collisions.collectSound = Clip("collect");
        collisions.DeathSound = Clip("death");
        collisions.countApples = new TextMeshProUGUI { text = "0" };
        collisions.respawnPoint = new GameObject("Start").transform;
        collisions.SetCheckpoint(Vector3.zero);

        Make("Apple", 2, 0);
        Make("Apple", 3, 0);
        Make("Checkpoint", 4, 0).AddComponent<Checkpoint>();
        Make("Spike", 7, 0);
        trap = Make("HeadTrap", 10, 0);
        trap.AddComponent<SpriteRenderer>();
        trap.AddComponent<AudioSource>();
        block = Make("Block", 10, 3, false);
        HeadTrap headTrap = trap.AddComponent<HeadTrap>();
        headTrap.fallSound = Clip("fall");
        headTrap.connectedBloc = block;
        headTrap.colliderToActivate = block.GetComponent<Collider2D>();
        // A disabled collider is skipped by both Step and OverlapCapsule, so the block stays inert
        // until its collider is enabled again.
        headTrap.colliderToActivate.enabled = false;
        Make("Finish", 12, 0).AddComponent<EndTheGame>();

        FollowPlayer();
        Send("Start");
    }

    // Each key is 0.1 s of input: d holds right, a holds left, w presses jump, any other lets go.
    public static void Play(string keys)
    {
        // Keys stop once Application.Quit has set hasQuit; the key that caused the quit still
        // finishes its steps and its output line.
        foreach (char key in keys.TakeWhile(key => !Application.hasQuit))
        {
            Player movement = player.GetComponent<Player>();
            float x = key == 'd' ? 1 : key == 'a' ? -1 : 0;
            if (key == 'w')
            {
                // No Move call is made for w, so Player gets no new horizontal value on that key.
                movement.Jump(new InputAction.CallbackContext(true, null));
            }
            else
            {
                movement.Move(new InputAction.CallbackContext(false, new Vector2(x, 0)));
            }
            // Five steps of 0.02 s make up one key's 0.1 s.
            for (int i = 0; i < 5; i++)
            {
                Step();
            }
            Vector3 p = player.transform.position;
            string apples = player.GetComponent<PlayerCollisions>().countApples.text;
            Console.WriteLine(FormattableString.Invariant($"{key} x={p.x:0.00} y={p.y:0.00} apples={apples}"));
        }
    }

    // 0.02 s under a gravity of 20; a solid 1 by 1 body stands on the floor at y = 0.
    public static void Step()
    {
        const float dt = 0.02f;
        // FixedUpdate runs before integration, so velocities set in it take effect in this same
        // step.
        Send("FixedUpdate");
        foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
        {
            Collider2D box = body.GetComponent<Collider2D>();
            // Velocity takes gravity before position uses it: a body resting at y = 0 gets v.y =
            // -0.4 and p.y = -0.008, which the clamp below sets back to 0.
            Vector2 v = body.linearVelocity with { y = body.linearVelocity.y - 20 * dt };
            Vector3 was = body.transform.position;
            Vector3 p = new Vector3(was.x + v.x * dt, was.y + v.y * dt, 0);
            // The hold applies at any x, floor or not, and never to a trigger body, which keeps
            // falling.
            if (!box.isTrigger && p.y <= 0)
            {
                p.y = v.y = 0;
            }
            body.transform.position = p;
            body.linearVelocity = v;
            // Fires only on entry: the trigger must overlap the body's box at the new position but
            // not at the old one, so a body resting inside a trigger sends nothing again.
            foreach (Collider2D trigger in Object.FindObjectsOfType<Collider2D>().Where(c =>
                c.enabled && c.isTrigger && c != box && c.Overlaps(p, box.size) && !c.Overlaps(was, box.size)))
            {
                trigger.gameObject.SendMessage("OnTriggerEnter2D", box);
                box.gameObject.SendMessage("OnTriggerEnter2D", trigger);
            }
        }
        FollowPlayer();
        MonoBehaviour.Advance(dt);
    }

    private static GameObject Make(string tag, float x, float y, bool trigger = true)
    {
        // Name and tag both take the given tag; colliders are 1 by 1, and triggers unless told
        // otherwise.
        GameObject made = new GameObject(tag) { tag = tag };
        made.transform.position = new Vector3(x, y, 0);
        made.AddComponent<Collider2D>().isTrigger = trigger;
        return made;
    }

    private static AudioClip Clip(string name) => new AudioClip { name = name };

    private static void FollowPlayer()
    {
        Vector3 p = player.transform.position;
        player.GetComponent<Player>().GroundCheck.position = p with { y = p.y - 0.5f };
    }

    private static void Send(string message)
    {
        // Scripts that lack the method are passed over.
        foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>().Where(s => s.enabled))
        {
            script.Call(message);
        }
    }
}
