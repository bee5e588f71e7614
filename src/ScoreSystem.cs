/*
 * Singleton that holds an unsigned score. Every change made through AddScore, ResetScore or the
 * Score setter raises OnScoreChanged. Start resets the score to zero, which also notifies
 * listeners.
 */
using System;
using UnityEngine;

public class ScoreSystem : MonoBehaviour
{
    private uint _score;

    public event Action OnScoreChanged;

    public static ScoreSystem Instance { get; private set; }

    public uint Score
    {
        get => _score;
        set
        {
            _score = value;
            OnScoreChanged?.Invoke();
        }
    }

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            // A duplicate destroys its GameObject, so the first instance keeps the score.
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        ResetScore();
    }

    public void AddScore(uint amount)
    {
        Score += amount;
    }

    public void ResetScore()
    {
        Score = 0;
    }
}
