// Plays the engine's part: builds the level, runs its physics steps, sends the scripts their messages
// and feeds the keys of its argument as input.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Object = UnityEngine.Object;

public static class Level
{
    public const string DefaultKeys = "ddddddddddwdddddddddddddd";
    public static GameObject player, block, trap;
    private static HashSet<(Collider2D, Collider2D)> touching;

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
        touching = new();

        GameObject floor = Make("Floor", 6, -1, false);
        floor.layer = 3;
        floor.GetComponent<Collider2D>().size = new Vector2(40, 1);

        player = Make("Player", 0, 0, false);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<AudioSource>();
        Player movement = player.AddComponent<Player>();
        movement.rb = player.GetComponent<Rigidbody2D>();
        movement.groundLayer = new LayerMask(1 << 3);
        movement.GroundCheck = new GameObject("GroundCheck").transform;
        movement.JumpSound = Clip("jump");
        movement.RunSound = Clip("run");
        PlayerCollisions collisions = player.AddComponent<PlayerCollisions>();
        collisions.collectSound = Clip("collect");
        collisions.DeathSound = Clip("death");
        collisions.countApples = new TextMeshProUGUI { text = "0" };
        collisions.respawnPoint = new GameObject("Start").transform;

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
        headTrap.colliderToActivate.enabled = false;
        Make("Finish", 12, 0).AddComponent<EndTheGame>();

        FollowPlayer();
        Send("Start");
    }

    // Each key is 0.1 s of input: d holds right, a holds left, w presses jump, any other lets go.
    public static void Play(string keys)
    {
        foreach (char key in keys.TakeWhile(key => !Application.hasQuit))
        {
            if (key == 'w')
            {
                player.GetComponent<Player>().Jump(new InputAction.CallbackContext(true, null));
            }
            else
            {
                float x = key == 'd' ? 1 : key == 'a' ? -1 : 0;
                player.GetComponent<Player>().Move(new InputAction.CallbackContext(false, new Vector2(x, 0)));
            }
            for (int i = 0; i < 5; i++)
            {
                Step();
            }
            Vector3 p = player.transform.position;
            string apples = player.GetComponent<PlayerCollisions>().countApples.text;
            Console.WriteLine(FormattableString.Invariant($"{key} x={p.x:0.00} y={p.y:0.00} apples={apples}"));
        }
    }

    // One physics step of 0.02 s under a gravity of 20; the floor's top is at y = -0.5.
    public static void Step()
    {
        const float dt = 0.02f;
        Send("FixedUpdate");
        foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
        {
            Collider2D collider = body.GetComponent<Collider2D>();
            Vector2 v = body.linearVelocity with { y = body.linearVelocity.y - 20 * dt };
            Vector3 p = body.transform.position;
            p = new Vector3(p.x + v.x * dt, p.y + v.y * dt, p.z);
            if (!collider.isTrigger && p.y - collider.size.y / 2 <= -0.5f)
            {
                p.y = -0.5f + collider.size.y / 2;
                v.y = 0;
            }
            body.transform.position = p;
            body.linearVelocity = v;
        }
        FollowPlayer();

        var now = new HashSet<(Collider2D, Collider2D)>(
            from body in Object.FindObjectsOfType<Rigidbody2D>()
            let collider = body.GetComponent<Collider2D>()
            from trigger in Object.FindObjectsOfType<Collider2D>()
            where trigger.enabled && trigger.isTrigger && trigger != collider
                && trigger.Overlaps(body.transform.position, collider.size)
            select (collider, trigger));
        foreach (var (collider, trigger) in now.Except(touching))
        {
            trigger.gameObject.SendMessage("OnTriggerEnter2D", collider);
            collider.gameObject.SendMessage("OnTriggerEnter2D", trigger);
        }
        touching = now;
        MonoBehaviour.Advance(dt);
    }

    private static GameObject Make(string tag, float x, float y, bool trigger = true)
    {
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
        foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>().Where(s => s.enabled))
        {
            script.Call(message);
        }
    }
}
