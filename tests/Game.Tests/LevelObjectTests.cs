using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs J26 to J36: destructibles, pickups, props, sounds, lifetimes, score and utilities.
/// </summary>
public class LevelObjectTests : SceneTest
{
    [Fact]
    public void TimedDespawnAndSelfDestructRemoveTheirObjects()
    {
        GameObject timed = null;
        GameObject loaded = null;
        Load(() =>
        {
            timed = Go("Casing");
            Add<TimedDespawn>(timed, ("_despawnDelay", 0.5f));
            loaded = Go("Marker");
            Add<SelfDestruct>(loaded);
        });

        Frames(1);
        Assert.True(loaded == null);
        EngineHost.Run(0.45f);
        Assert.False(timed == null);
        EngineHost.Run(0.1f);
        Assert.True(timed == null);
    }

    [Fact]
    public void ScoreSystemAddsResetsAndRaisesChanges()
    {
        ScoreSystem score = null;
        Load(() => score = Add<ScoreSystem>(Go("Score")));
        Frames(1);
        int changes = 0;
        score.OnScoreChanged += () => changes++;

        score.AddScore(40);
        score.AddScore(2);
        Assert.Equal(42u, ScoreSystem.Instance.Score);
        score.ResetScore();

        Assert.Equal(0u, score.Score);
        Assert.Equal(3, changes);
    }

    [Fact]
    public void UtilitiesComputeTheirValues()
    {
        int[] picks = CommonUtils.GetRandomDistinctIndexes(5, 5);
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, picks.OrderBy(i => i));

        Transform from = new GameObject("From").transform;
        Transform to = new GameObject("To").transform;
        to.SetPositionAndRotation(new Vector3(0f, 0f, 10f), Quaternion.Euler(0f, 90f, 0f));
        Assert.Equal(2f, CameraBlendUtils.ComputeBlendTime(from, to, 5f, 1f), 3);
        Assert.Equal(Mathf.PI / 2f, CameraBlendUtils.ComputeBlendTime(from, to, 100f, 1f), 3);
        Assert.Equal(0f, CameraBlendUtils.ComputeBlendTime(from, to, 0f, 1f));

        Quaternion level = CameraBlendUtils.NoRollRotation(Quaternion.Euler(10f, 30f, 45f));
        Assert.Equal(0f, level.eulerAngles.z, 3);
        Assert.Equal(30f, level.eulerAngles.y, 3);

        Assert.Equal(Color.red, TemperatureColor.Evaluate(2f));
        Assert.Equal(Color.yellow, TemperatureColor.Evaluate(-1f));
    }
}
