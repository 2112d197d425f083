/*
 * Checks GroundGenerator and its props. GenerateMesh builds an unshared, flat-shaded 4 x 4 tile
 * whose heights follow HeightAt, with water flattened and rock stretched, and whose colours follow
 * height bands. RaycastHeightAt finds that mesh and surface samples land on it. SurfacePopulator
 * replaces its props on each Generate, and WorldPopulator moves the row behind the player to the
 * front and regenerates it there.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GroundTests : Scene
{
    [Fact]
    public void GenerateMeshBuildsAFlatShadedTileInBandsAndRunsItsProps()
    {
        GroundGenerator ground = Tile(new GameObject("Tile"));
        // The tile sits off the origin so heights are read at world points. With rock at 12 and
        // ice at 20 above Tile's ground height of 8, all four colour bands appear.
        ground.transform.position = new Vector3(1000, 0, 2000);
        ground.rockHeight = 12;
        ground.iceHeight = 20;
        Props(ground);

        ground.GenerateMesh();

        Mesh mesh = ground.GetComponent<MeshFilter>().mesh;
        // 4 x 4 cells with two triangles each, three vertices a triangle and none shared: 16 * 6 =
        // 96 vertices and as many indices.
        Assert.Equal(4 * 4 * 6, mesh.vertices.Length);
        Assert.Equal(4 * 4 * 6, mesh.triangles.Length);
        Assert.Same(mesh, ground.GetComponent<MeshCollider>().sharedMesh);
        Color[] c = mesh.colors;
        int[] bands = new int[4];
        for (int i = 0; i < mesh.vertices.Length; i++)
        {
            Vector3 p = mesh.vertices[i];
            Assert.Equal(ExpectedHeight(ground, ground.transform.TransformPoint(p)), p.y, 1e-3f);
            // Heights of 20 or more are band 3, 12 or more band 2, above 8 band 1, and the rest,
            // flattened to 8, band 0; for example, y 15 is band 2.
            int band = p.y >= ground.iceHeight ? 3 : p.y >= ground.rockHeight ? 2 : p.y > ground.groundHeight ? 1 : 0;
            bands[band]++;
            Assert.True(band switch
            {
                0 => c[i].r <= .2f && c[i].b == 1f,
                1 => c[i].r <= .2f && c[i].b <= .2f,
                2 => c[i].r >= .5f && c[i].r <= .6f && c[i].r == c[i].b,
                _ => c[i].r == 1f && c[i].b == 1f,
            });
            Assert.True(mesh.normals[i].y > 0f);
            // i - i % 3 is the first vertex of i's triangle (7 gives 6), so all three corners
            // share one normal, which is flat shading.
            Assert.Equal(mesh.normals[i - i % 3], mesh.normals[i]);
        }
        Assert.All(bands, count => Assert.True(count > 0));
        // The SurfacePopulator from Props ran during GenerateMesh and placed between 2 and 4
        // children.
        Assert.InRange(ground.transform.childCount, 2, 4);
    }

    [Fact]
    public void HeightAtSumsThePerlinsAndRaycastHeightAtFindsTheMesh()
    {
        GroundGenerator ground = Tile(new GameObject("Tile"));
        Vector3 point = new Vector3(300, 0, 700);
        // The one perlin has amplitude 40, so heights fall between 0 and 40. Another randomSeed
        // must give a different height, and seed 0 is put back before GenerateMesh.
        float height = ground.HeightAt(point);
        Assert.InRange(height, 0f, 40f);
        WorldPopulator.randomSeed = 1234;
        Assert.NotEqual(height, ground.HeightAt(point));
        WorldPopulator.randomSeed = 0;

        ground.GenerateMesh();

        // Cast up from y -100, the centre of the first triangle gives that triangle's height, and
        // a point off the tile gives back the y it was asked at.
        Vector3 centre = (ground.v[0] + ground.v[1] + ground.v[2]) / 3;
        Assert.Equal(centre.y, ground.RaycastHeightAt(new Vector3(centre.x, -100, centre.z)), 1e-3f);
        Assert.Equal(-100f, ground.RaycastHeightAt(new Vector3(5000, -100, 5000)));
        ground.perlins = new Vector2[0];
        // With no perlins the sum is empty, so the height is 0.
        Assert.Equal(0f, ground.HeightAt(point));
    }

    [Fact]
    public void SamplesLieOnTheTile()
    {
        GroundGenerator ground = Tile(new GameObject("Tile"));
        ground.transform.position = new Vector3(1000, 0, 2000);
        ground.GenerateMesh();
        // The world positions of the grid vertices bound every sample.
        Vector3[] corners = ground.v.Select(ground.transform.TransformPoint).ToArray();

        for (int i = 0; i < 20; i++)
        {
            PositionRotation sample = ground.RandomPointOnSurface();
            Assert.InRange(sample.position.x, corners.Min(p => p.x) - .01f, corners.Max(p => p.x) + .01f);
            Assert.InRange(sample.position.y, corners.Min(p => p.y) - .01f, corners.Max(p => p.y) + .01f);
            Assert.InRange(sample.position.z, corners.Min(p => p.z) - .01f, corners.Max(p => p.z) + .01f);
            Assert.Equal(1f, sample.normal.magnitude, 1e-4f);
            Assert.True(sample.normal.y > 0f);
        }
        Assert.Contains(ground.RandomVertex(), corners);
        // A row holds 5 vertices for 4 cells, so VertIndex(3, 2) is 2 * 5 + 3 = 13.
        Assert.Equal(2 * 5 + 3, ground.VertIndex(3, 2));
    }

    [Fact]
    public void GenerateReplacesThePropsAndPlacesNoneFarAhead()
    {
        GroundGenerator ground = Tile(new GameObject("Tile"));
        SurfacePopulator props = Props(ground);
        ground.GenerateMesh();
        Assert.InRange(props.children.Length, 2, 4);
        // Each prop stands on a grid vertex.
        Assert.All(props.children, child => Assert.Contains(child.position, ground.v));

        props.Generate();
        // After a second Generate the child count equals the new children alone, so the old props
        // are gone.
        Assert.Equal(props.children.Length, ground.transform.childCount);

        // At z 6000 the tile is too far ahead, so Generate places no props.
        ground.transform.position = new Vector3(0, 0, 6000);
        props.Generate();
        Assert.Equal(0, ground.transform.childCount);
    }

    [Fact]
    public void WorldMovesTheRowBehindAheadAndGeneratesItThere()
    {
        GameObject player = new GameObject("Player");
        WorldPopulator world = World(player.transform);

        Host.PlayFrame(.1f);
        // Three rows of three 1000-deep tiles take the world to z 3000, and the first row's tiles
        // sit 1000 apart in x from -1500.
        Assert.Equal(9, world.tiles.Length);
        Assert.Equal(3000f, world.maxZReached);
        Assert.Equal(new[] { -1500f, -500f, 500f }, world.tiles.Take(3).Select(t => t.transform.position.x));
        GroundGenerator behind = world.tiles[0];
        Assert.Equal(0f, behind.transform.position.z);

        player.transform.position = new Vector3(0, 0, 1900);
        Host.PlayFrame(.1f);
        // At z 1900 no row moves. At 2100 the row at z 0 moves to 3000, the front becomes 4000,
        // and the moved tiles get heights and props made for their new place.
        Assert.Equal(3000f, world.maxZReached);

        player.transform.position = new Vector3(0, 0, 2100);
        Host.PlayFrame(.1f);
        Assert.Equal(4000f, world.maxZReached);
        Assert.Equal(3000f, behind.transform.position.z);
        foreach (Vector3 p in behind.v)
        {
            Assert.Equal(ExpectedHeight(behind, behind.transform.TransformPoint(p)), p.y, 1e-3f);
        }
        Assert.InRange(behind.transform.childCount, 2, 4);
    }
}
