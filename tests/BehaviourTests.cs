/*
 * Checks two game behaviours in small scenes stepped with Host.PlayFrame. MoveTree pushes
 * tree-layer colliders in range away from its marker along x, and moves a tree root when only its
 * branch has a collider. SpeedPowerup is a trigger that boosts a player-layer rigidbody once,
 * plays one clip from its AudioSet and switches its AudioSource off after the clip.
 */
using UnityEngine;
using Xunit;

public class BehaviourTests : Scene
{
    /// <summary>
    /// Makes a unit box collider at the given layer and position, and returns the transform so
    /// tests can read and move it.
    /// </summary>
    static Transform Body(string name, int layer, Vector3 position)
    {
        GameObject body = new GameObject(name);
        body.layer = layer;
        body.transform.position = position;
        body.AddComponent<BoxCollider>();
        return body.transform;
    }

    [Fact]
    public void MoveTreePushesTreesInRangeAwayAlongXUntilNoneIsLeft()
    {
        MoveTree mover = new GameObject("Marker").AddComponent<MoveTree>();
        mover.treeLayerMask = 1 << TreeLayer;
        Transform left = Body("Left", TreeLayer, new Vector3(-5, 0, 0));
        Transform right = Body("Right", TreeLayer, new Vector3(5, 0, 3));
        Transform otherLayer = Body("Rock", TreeLayer + 1, new Vector3(-5, 0, 0));
        Transform far = Body("Far", TreeLayer, new Vector3(-60, 0, 0));

        // Trees at x -5 and 5 (the right one 3 off in z) are in reach of the marker at the origin,
        // and one 0.1 s frame must push each 5 to 10 units outward. The rock's layer is left out
        // by treeLayerMask and the tree at -60 is out of range, so neither moves.
        Host.PlayFrame(.1f);

        Assert.InRange(left.position.x, -15f, -10f);
        Assert.InRange(right.position.x, 10f, 15f);
        Assert.Equal(-5f, otherLayer.position.x);
        Assert.Equal(-60f, far.position.x);
        Assert.True(mover.dirty);
        // Five more frames must carry both trees past 20 units out, by which time dirty must be
        // false again.
        for (int i = 0; i < 5; i++)
        {
            Host.PlayFrame(.1f);
        }
        Assert.True(left.position.x < -20f && right.position.x > 20f);
        Assert.False(mover.dirty);
    }

    [Fact]
    public void APushOnABranchMovesItsTreeRoot()
    {
        MoveTree mover = new GameObject("Marker").AddComponent<MoveTree>();
        mover.treeLayerMask = 1 << TreeLayer;
        GameObject ground = new GameObject("Ground");
        ground.layer = GroundLayer;
        GameObject tree = new GameObject("Tree");
        tree.layer = TreeLayer;
        tree.transform.position = new Vector3(-5, 0, 0);
        tree.transform.parent = ground.transform;
        Transform branch = Body("Branch", TreeLayer, new Vector3(-5, 0, 0));
        branch.parent = tree.transform;

        Host.PlayFrame(.1f);

        // The push lands on Tree, not on Branch alone, so the branch keeps the tree's position
        // while Ground above it stays at the origin.
        Assert.InRange(tree.transform.position.x, -15f, -10f);
        Assert.Equal(tree.transform.position, branch.position);
        Assert.Equal(Vector3.zero, ground.transform.position);
    }

    [Fact]
    public void PowerupBoostsAPlayerOnceAndSwitchesItsAudioOffAfterTheClip()
    {
        GameObject pickup = new GameObject("Powerup");
        pickup.AddComponent<BoxCollider>().isTrigger = true;
        AudioSource audio = pickup.AddComponent<AudioSource>();
        SpeedPowerup powerup = pickup.AddComponent<SpeedPowerup>();
        powerup.speedBoost = new Vector3(0, 0, 10);
        powerup.playerLayerMask = 1 << PlayerLayer;
        powerup.audioSet = ScriptableObject.CreateInstance<AudioSet>();
        // Each clip is 13230 samples at 44100 Hz, so 0.3 s long, which is the timing the later
        // frames check.
        AudioClip[] clips = { AudioClip.Create("A", 13230, 1, 44100, false), AudioClip.Create("B", 13230, 1, 44100, false) };
        powerup.audioSet.clips = clips;
        Rigidbody player = Body("Player", PlayerLayer, new Vector3(0, 0, -10)).gameObject.AddComponent<Rigidbody>();
        Rigidbody other = Body("Other", TreeLayer, new Vector3(0, 0, -10)).gameObject.AddComponent<Rigidbody>();
        // Both bodies start at z -10, outside the trigger's unit box round the origin, so the
        // first frame plays nothing.
        Host.PlayFrame(.1f);
        Assert.False(audio.isPlaying);

        player.transform.position = Vector3.zero;
        other.transform.position = Vector3.zero;
        // Both bodies are now inside the trigger, but only Player's layer is in playerLayerMask,
        // so only its velocity becomes speedBoost.
        Host.PlayFrame(.1f);

        Assert.Equal(new Vector3(0, 0, 10), player.velocity);
        Assert.Equal(Vector3.zero, other.velocity);
        Assert.Contains(audio.clip, clips);
        Assert.True(audio.isPlaying);
        // Still inside, 0.3 s on: the clip is 0.3 s and the audio goes off 0.1 s after it.
        for (int i = 0; i < 3; i++)
        {
            Host.PlayFrame(.1f);
        }
        // After three more frames inside, the velocity is still 10, not 20, so the boost is not
        // applied again while the player stays in.
        Assert.Equal(new Vector3(0, 0, 10), player.velocity);
        Assert.True(audio.enabled);
        Host.PlayFrame(.1f);
        Host.PlayFrame(.1f);
        Assert.False(audio.enabled);
    }
}
