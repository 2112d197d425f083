using UnityEngine;
using Xunit;

// The stand-in's scene is shared, so tests run one at a time, each from an empty scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the game's parts as a scene holds them: game objects, their components and prefabs.
/// </summary>
public abstract class Scene
{
    public const int GroundLayer = 8;
    public const int TreeLayer = 9;
    public const int PlayerLayer = 10;

    protected Scene()
    {
        Host.Clear();
        WorldPopulator.randomSeed = 0;
    }

    protected static GameObject Prefab(string name, int layer)
    {
        GameObject prefab = new GameObject(name);
        prefab.layer = layer;
        Host.MakePrefab(prefab);
        return prefab;
    }

    // A tile of 4 x 4 cells, 1000 x 1000, with heights from 0 to 40.
    protected static GroundGenerator Tile(GameObject gameObject)
    {
        GroundGenerator ground = gameObject.AddComponent<GroundGenerator>();
        ground.gridX = 4;
        ground.gridZ = 4;
        ground.gridSize = new Vector3(250, 0, 250);
        ground.perlins = new[] { new Vector2(40, .002f) };
        ground.wobblePerlinScale = .01f;
        ground.groundHeight = 8;
        return ground;
    }

    protected static SurfacePopulator Props(GroundGenerator ground)
    {
        SurfacePopulator props = ground.gameObject.AddComponent<SurfacePopulator>();
        props.groundGenerator = ground;
        props.prefabs = new[] { Prefab("Tree", TreeLayer).transform };
        props.minCount = 2;
        props.maxCount = 4;
        return props;
    }

    // Rows of three tiles on the ground layer, three rows ahead.
    protected static WorldPopulator World(Transform player)
    {
        GroundGenerator tile = Tile(Prefab("Ground tile", GroundLayer));
        Props(tile);
        WorldPopulator world = new GameObject("World").AddComponent<WorldPopulator>();
        world.groundTilePrefab = tile;
        world.player = player;
        world.rowCount = 3;
        return world;
    }

    protected static WallPopulator Course(WorldPopulator world)
    {
        WallPopulator course = new GameObject("Course").AddComponent<WallPopulator>();
        course.frondContainer = new GameObject("Walls").transform;
        course.dotContainer = new GameObject("Markers").transform;
        course.centerDotPrefab = Prefab("Center marker", 0).transform;
        course.sideDotPrefab = Prefab("Side marker", 0).AddComponent<BoxCollider>().transform;
        course.wallPrefab = Prefab("Wall", 0).transform;
        course.startLine = new GameObject("Start line").transform;
        course.finishLine = new GameObject("Finish line").transform;
        course.finishLine.gameObject.SetActive(false);
        course.groundLayerMask = 1 << GroundLayer;
        course.worldPopulator = world;
        return course;
    }

    // The height that GenerateMesh gives a vertex at a world point: water flattened, rock stretched.
    protected static float ExpectedHeight(GroundGenerator ground, Vector3 point)
    {
        float h = ground.HeightAt(point);
        if (h < ground.groundHeight)
        {
            return ground.groundHeight;
        }
        return h < ground.rockHeight ? h : ground.rockHeight + (h - ground.rockHeight) * 3;
    }
}
