using UnityEngine;

/// <summary>
/// Lays the world's ground: rows of ground tiles along z, side by side on one noise field. As the
/// player moves on, the row left behind is moved ahead and generated again in place.
/// </summary>
public class WorldPopulator : MonoBehaviour
{
    // Shifts the noise that every tile samples, so each world gets different terrain.
    public static int randomSeed;

    public GroundGenerator groundTilePrefab;
    public Transform player;
    public int tilesPerRow = 3;
    public int rowCount = 4;

    // The furthest z the world has reached: the far edge of the ground laid so far.
    public float maxZReached;

    public GroundGenerator[] tiles;
    int rowsLaid = 0;
    float tileWidth;
    float tileDepth;

    // Start is called before the first frame update
    void Start()
    {
        randomSeed = Random.Range(0, 100000);
        tileWidth = groundTilePrefab.gridX * groundTilePrefab.gridSize.x;
        tileDepth = groundTilePrefab.gridZ * groundTilePrefab.gridSize.z;
        tiles = new GroundGenerator[tilesPerRow * rowCount];
        for (int i = 0; i < tiles.Length; i++)
        {
            tiles[i] = UnityEngine.Object.Instantiate(groundTilePrefab, transform);
        }
        for (int row = 0; row < rowCount; row++)
        {
            LayRow();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The oldest row is moved ahead once the player is a whole row past it.
        while (player.position.z > transform.position.z + (rowsLaid - rowCount + 2) * tileDepth)
        {
            LayRow();
        }
    }

    void LayRow()
    {
        // Row slot rowsLaid % rowCount always holds the oldest row, centred on x.
        int slot = rowsLaid % rowCount;
        for (int x = 0; x < tilesPerRow; x++)
        {
            GroundGenerator tile = tiles[slot * tilesPerRow + x];
            tile.transform.position = transform.position + new Vector3((x - tilesPerRow * .5f) * tileWidth, 0, rowsLaid * tileDepth);
            // GenerateMesh also replaces the tile's props.
            tile.GenerateMesh();
        }
        rowsLaid++;
        maxZReached = transform.position.z + rowsLaid * tileDepth;
    }
}
