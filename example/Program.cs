// The start: plays the engine's part on the engine stand-in (stubs/UnityEngine). It builds the scene
// in code as a Unity scene would hold it, plays frames until the player passes the finish line and
// prints what the scripts' own fields hold. Art is blank: objects with colliders and no meshes.
using System;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Masks are 1 &lt;&lt; layer: the trees' layer 9 gives 512 for the centre marker and the
    /// report, ground's 8 gives 256 for the course, and the player's 10 gives 1024 for the powerup.
    /// </summary>
    const int GroundLayer = 8;
    const int TreeLayer = 9;
    const int PlayerLayer = 10;
    /// <summary>
    /// PlayFrame adds this to Time.time, and the loop moves the player by velocity times it, so 60
    /// units a second becomes 6 units a frame.
    /// </summary>
    const float FrameTime = .1f;

    static void Main()
    {
        // Prefabs.
        GroundGenerator groundTile = Prefab("Ground tile", GroundLayer).AddComponent<GroundGenerator>();
        groundTile.gridSize = new Vector3(100, 0, 100);
        groundTile.perlins = new[] { new Vector2(30, .002f), new Vector2(10, .02f) };
        groundTile.wobblePerlinScale = .01f;
        groundTile.groundHeight = 5;
        groundTile.rockHeight = 30;
        groundTile.iceHeight = 60;
        // This sits on the tile itself, so every clone the world makes of the tile carries its own
        // populator. Its groundGenerator names the tile, which is inside the copied hierarchy, so
        // the clone's field can be pointed at the clone.
        SurfacePopulator trees = groundTile.gameObject.AddComponent<SurfacePopulator>();
        trees.groundGenerator = groundTile;
        trees.prefabs = new[] { Tree("Pine", 2), Tree("Birch", 1) };
        trees.minCount = 10;
        trees.maxCount = 20;
        trees.sizeRange = new Vector2(.8f, 1.2f);

        MoveTree centerDot = Prefab("Center marker", 0).AddComponent<MoveTree>();
        centerDot.treeLayerMask = 1 << TreeLayer;
        centerDot.constantlyCheck = true;
        GameObject sideDot = Prefab("Side marker", 0);
        sideDot.AddComponent<BoxCollider>();
        GameObject wall = Prefab("Wall", 0);
        wall.AddComponent<BoxCollider>();

        // The scene.
        GameObject player = new GameObject("Player");
        player.layer = PlayerLayer;
        player.AddComponent<BoxCollider>();
        // The host's trigger check counts a collider as a body only if it is not a trigger and has
        // an attached rigidbody.
        Rigidbody body = player.AddComponent<Rigidbody>();
        body.velocity = new Vector3(0, 0, 60);

        WorldPopulator world = new GameObject("World").AddComponent<WorldPopulator>();
        world.groundTilePrefab = groundTile;
        world.player = player.transform;

        WallPopulator course = new GameObject("Course").AddComponent<WallPopulator>();
        course.frondContainer = new GameObject("Walls").transform;
        course.dotContainer = new GameObject("Markers").transform;
        course.centerDotPrefab = centerDot.transform;
        course.sideDotPrefab = sideDot.transform;
        course.wallPrefab = wall.transform;
        course.startLine = new GameObject("Start line").transform;
        course.finishLine = new GameObject("Finish line").transform;
        course.finishLine.gameObject.SetActive(false);
        course.groundLayerMask = 1 << GroundLayer;
        course.worldPopulator = world;

        GameObject powerupObject = new GameObject("Speed powerup");
        powerupObject.transform.position = new Vector3(0, 0, 1000);
        BoxCollider trigger = powerupObject.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        // Its 10-unit depth is more than the player's 6-unit step, so no single step jumps over
        // it.
        trigger.size = new Vector3(100, 200, 10);
        AudioSource audio = powerupObject.AddComponent<AudioSource>();
        SpeedPowerup powerup = powerupObject.AddComponent<SpeedPowerup>();
        powerup.speedBoost = new Vector3(0, 0, 60);
        powerup.playerLayerMask = 1 << PlayerLayer;
        powerup.audioSet = ScriptableObject.CreateInstance<AudioSet>();
        // Length is samples over frequency, which gives 0.5 s for the first clip and 0.25 s for
        // the second.
        powerup.audioSet.clips = new[] { AudioClip.Create("Whoosh", 22050, 1, 44100, false), AudioClip.Create("Chime", 11025, 1, 44100, false) };

        // Frames. The first one starts the world and the course, which then holds the powerup.
        Host.PlayFrame(FrameTime);
        // Puts the powerup on the x of the course step nearest to it and keeps z at 1000. The loop
        // snaps the player to steps the same way, so the player reaches it on the same line.
        powerupObject.transform.position = new Vector3(course.StepNearestTo(powerupObject.transform.position).x, 0, 1000);
        Vector3 velocityBefore = body.velocity;
        int frames = 1;
        // Until the course sets finishLineMade, the loop goes on whatever the player's z is. After
        // that, it ends on the first frame that leaves the player past the line.
        while (!course.finishLineMade || player.transform.position.z <= course.finishLine.position.z)
        {
            // The player's input: forward by its velocity, sideways to the course's centre.
            Vector3 position = player.transform.position + body.velocity * FrameTime;
            position.x = course.StepNearestTo(position).x;
            player.transform.position = position;
            // The position is set before the frame, so that frame's trigger check and Updates see
            // the new position.
            Host.PlayFrame(FrameTime);
            frames++;
        }

        int wallsOn = Array.FindAll(course.wallPrefabPool, w => w.gameObject.activeSelf).Length;
        // One buffer serves every marker and only the counts are summed, so a tree near two
        // markers counts twice.
        Collider[] near = new Collider[32];
        int treesNear = 0;
        for (int i = 0; i < course.nextIndex; i++)
        {
            treesNear += Physics.OverlapSphereNonAlloc(course.steps[i].centerMarker.position, centerDot.checkRadius, near, centerDot.treeLayerMask);
        }
        // Time.time is frames times FrameTime, so 120 frames give 12.0 s.
        Console.WriteLine("Frames played: " + frames + ", time " + Time.time.ToString("F1") + " s");
        Console.WriteLine("World: " + world.tiles.Length + " tiles laid, maxZReached " + world.maxZReached);
        Console.WriteLine("Course: " + course.nextIndex + " steps to z " + course.lastReachedZ + ", " + wallsOn + " walls switched on");
        Console.WriteLine("Player passed the finish line at " + player.transform.position);
        Console.WriteLine("Player velocity before the powerup " + velocityBefore + ", after " + body.velocity);
        Console.WriteLine("Powerup played " + audio.clip?.name + ", audio switched off afterwards: " + !audio.enabled);
        Console.WriteLine("Trees within a centre marker's checkRadius at the end: " + treesNear);
    }

    /// <summary>
    /// A prefab stays in the host's object list but is never live, so it gets no frames or physics.
    /// Instantiate's copies lose the mark.
    /// </summary>
    static GameObject Prefab(string name, int layer)
    {
        GameObject prefab = new GameObject(name);
        prefab.layer = layer;
        Host.MakePrefab(prefab);
        return prefab;
    }

    static Transform Tree(string name, float width)
    {
        // This gives a width by 10 by width box centred 5 up, so it rises from the pivot to 10
        // above. Pine is 2 wide and Birch is 1.
        BoxCollider trunk = Prefab(name, TreeLayer).AddComponent<BoxCollider>();
        trunk.size = new Vector3(width, 10, width);
        trunk.center = new Vector3(0, 5, 0);
        return trunk.transform;
    }
}
