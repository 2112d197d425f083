/*
 * Checks WallPopulator, which lays course steps as the player pushes WorldPopulator's rows
 * forward. The steps come every 10 units of z, and their side markers have box colliders that
 * reach back to the previous step. The tests also cover centre markers set on the ground, a finish
 * line shown at the last step at z 6000, nearest-step lookups that stay in range, smoothing over
 * the preceding steps, and a short course that reuses its steps as a ring.
 */
using UnityEngine;
using Xunit;

public class CourseTests : Scene
{
    /// <summary>
    /// xUnit makes a new instance for each test, so these fields and Scene's constructor give every
    /// test its own cleared scene, player at the origin, world and course.
    /// </summary>
    readonly GameObject player = new GameObject("Player");
    readonly WorldPopulator world;
    readonly WallPopulator course;

    public CourseTests()
    {
        world = World(player.transform);
        course = Course(world);
        // After this frame the world has reached z 3000 and the course holds 301 steps: 3000 / 10
        // + 1, one every 10 units from 0.
        Host.PlayFrame(.1f);
    }

    [Fact]
    public void CourseFollowsTheWorldToItsFinishLineOnTheGround()
    {
        Assert.Equal(301, course.nextIndex);
        Assert.False(course.finishLine.gameObject.activeSelf);
        // Each frame moves the player 1000 further so the world lays another row, until it reaches
        // z 6000.
        while (world.maxZReached < 6000)
        {
            player.transform.position += new Vector3(0, 0, 1000);
            Host.PlayFrame(.1f);
        }

        TrailStep last = course.steps[course.nextIndex - 1];
        Assert.Equal(6000f, last.center.z);
        Assert.True(course.finishLine.gameObject.activeSelf);
        Assert.Equal(last.centerMarker.position, course.finishLine.position);
        // Each side marker's box is as long as the flat distance back to the same side's previous
        // marker, and is centred half that length along its own z, within 0.001.
        for (int i = 1; i < course.nextIndex; i++)
        {
            TrailStep step = course.steps[i];
            TrailStep before = course.steps[i - 1];
            BoxCollider left = step.leftMarker.GetComponent<BoxCollider>();
            BoxCollider right = step.rightMarker.GetComponent<BoxCollider>();
            Assert.Equal(course.FlatDist(before.leftMarker.position, step.leftMarker.position), left.size.z, 1e-3f);
            Assert.Equal(course.FlatDist(before.rightMarker.position, step.rightMarker.position), right.size.z, 1e-3f);
            Assert.Equal(left.size.z * .5f, left.center.z, 1e-3f);
            // Ground is laid from 3000 to 6000 now, and each row reached its steps when they were
            // made but at its jittered far edge.
            if (step.center.z > 3000 && step.center.z % 1000 > 100 && step.center.z % 1000 < 900)
            {
                Vector3 marker = step.centerMarker.position;
                // A ray from 100 above, 200 long and against the ground layer only, must hit at
                // the marker's height.
                Assert.True(Physics.Raycast(marker + Vector3.up * 100, Vector3.down, out RaycastHit hit, 200, 1 << GroundLayer));
                Assert.Equal(hit.point.y, marker.y, .01f);
                Assert.True(step.leftMarker.position.x < marker.x && marker.x < step.rightMarker.position.x);
            }
        }
        // Every pooled wall ends active and under frondContainer.
        Assert.All(course.wallPrefabPool, wall => Assert.True(wall.gameObject.activeSelf && wall.parent == course.frondContainer));
    }

    [Fact]
    public void StepNearestToStaysWithinTheCourse()
    {
        // 425 lies halfway between steps 42 and 43 at z 420 and 430, and step 42 is expected.
        // Points past the last step at 3000, or before 0, give the end steps.
        Assert.Equal(course.steps[42].center, course.StepNearestTo(new Vector3(0, 0, 425)));
        Assert.Equal(course.steps[300].center, course.StepNearestTo(new Vector3(0, 0, 5000)));
        Assert.Equal(course.steps[0].center, course.StepNearestTo(new Vector3(0, 0, -50)));
    }

    [Fact]
    public void SmoothingReadsTheStepsJustBeforeEachNewStep()
    {
        // Steps 1 to 5 get an extreme x. Moving to z 2100 adds a row to z 4000 and steps 301 to
        // 400, and none of them takes that x, so smoothing reads only the steps just before each
        // new one.
        for (int i = 1; i <= 5; i++)
        {
            course.steps[i].center.x = 100000;
        }

        player.transform.position = new Vector3(0, 0, 2100);
        Host.PlayFrame(.1f);

        Assert.Equal(401, course.nextIndex);
        for (int i = 301; i < course.nextIndex; i++)
        {
            Assert.InRange(course.steps[i].center.x, -10000f, 10000f);
        }
    }

    [Fact]
    public void StepsMadeOneAFrameKeepVaryingAndAreSmoothedAcrossTheRing()
    {
        WallPopulator ring = Course(world);
        ring.lastReachedZ = 5900;
        Host.PlayFrame(.1f);
        // The ring has 18 slots, so the newest step sits at (nextIndex + 17) % 18; when nextIndex
        // is 0, that is slot 17.
        Assert.Equal(18, ring.steps.Length);
        float minWidth = float.MaxValue;
        float maxWidth = float.MinValue;
        // Each frame raises maxZReached by 10, one step's worth. The loop runs at least 60 frames
        // and stops once nextIndex has wrapped to 0, and center.y from frame 20 on must vary by
        // more than 1.
        for (int i = 0; i < 60 || ring.nextIndex != 0; i++)
        {
            world.maxZReached += 10;
            Host.PlayFrame(.1f);
            float width = ring.steps[(ring.nextIndex + 17) % 18].center.y;
            if (i >= 20)
            {
                minWidth = Mathf.Min(minWidth, width);
                maxWidth = Mathf.Max(maxWidth, width);
            }
        }
        Assert.True(maxWidth - minWidth > 1f);

        // The step made in slot 0 is smoothed with the five at the ring's end.
        for (int i = 13; i < 18; i++)
        {
            ring.steps[i].center.y = 100000;
        }
        world.maxZReached += 10;
        Host.PlayFrame(.1f);
        Assert.True(ring.steps[0].center.y > ring.maxWidth);
    }
}
