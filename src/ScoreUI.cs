/*
 * Shows the score as a six-digit counter that counts up or down to each new value from
 * ScoreSystem. Start snaps the display to the current score and subscribes; every change restarts
 * AnimateScore from whatever value is on screen at that moment.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class ScoreUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _scoreText = default!;
    [SerializeField] private float _animationDuration = 0.5f;

    private int _displayedScore;
    private int _targetScore;
    private Coroutine _scoreCoroutine = default!;

    private void Start()
    {
        if (ScoreSystem.Instance != null)
        {
            _targetScore = (int)ScoreSystem.Instance.Score;
            _displayedScore = _targetScore;
            UpdateScoreText(_displayedScore);

            ScoreSystem.Instance.OnScoreChanged += OnScoreChanged;
        }
    }

    private void OnDestroy()
    {
        if (ScoreSystem.Instance != null)
        {
            ScoreSystem.Instance.OnScoreChanged -= OnScoreChanged;
        }
    }

    private void OnScoreChanged()
    {
        if (ScoreSystem.Instance == null)
        {
            return;
        }

        _targetScore = (int)ScoreSystem.Instance.Score;

        if (_scoreCoroutine != null)
        {
            StopCoroutine(_scoreCoroutine);
        }
        _scoreCoroutine = StartCoroutine(AnimateScore());
    }

    private IEnumerator AnimateScore()
    {
        // Starting from the displayed value, not the old target, keeps the count smooth when a
        // change arrives mid-animation.
        int startScore = _displayedScore;
        float timer = 0f;

        while (timer < _animationDuration)
        {
            timer += Time.deltaTime;
            float progress = timer / _animationDuration;

            // Lerp clamps progress to 1 and the cast truncates: counting from 100 to 200 over 0.5
            // s, the display reads 150 at 0.25 s.
            _displayedScore = (int)Mathf.Lerp(startScore, _targetScore, progress);
            UpdateScoreText(_displayedScore);

            yield return null;
        }

        _displayedScore = _targetScore;
        UpdateScoreText(_displayedScore);
    }

    private void UpdateScoreText(int score)
    {
        // D6 pads with zeros, e.g. 150 becomes 000150.
        _scoreText.text = string.Format("{0:D6}", score);
    }
}
