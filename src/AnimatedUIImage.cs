/*
 * Cycles a UI Image through the frames of an AnimatedSprite, also in edit mode. Assigning the
 * sprite set, or Start, resets it to frame zero. Update then steps one frame each time
 * imageInterval seconds have built up, wrapping to the first frame after the last.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class AnimatedUIImage : Image
{
    public ItemAsset.AnimatedSprite AnimatedSprite
    {
        get
        {
            return _animatedSprite;
        }
        set
        {
            _animatedSprite = value;
            Init();
        }
    }

    [SerializeField]
    private ItemAsset.AnimatedSprite _animatedSprite;

    private float _timer;

    private int _spriteIndex = 0;

    private void Init()
    {
        _spriteIndex = 0;
        if (_animatedSprite.spites.Length == 0)
            return;
        sprite = _animatedSprite.spites[_spriteIndex];
    }

    private void Start()
    {
        Init();
    }

    private void Update()
    {
        // With zero or one frame there is nothing to cycle, so the timer never runs.
        if (_animatedSprite.spites.Length <= 1)
            return;

        _timer += Time.deltaTime;

        if (_timer < _animatedSprite.imageInterval)
            return;
        if (_spriteIndex < _animatedSprite.spites.Length - 1)
            _spriteIndex++;
        else
            _spriteIndex = 0;
        sprite = _animatedSprite.spites[_spriteIndex];
        // Resetting to zero drops any overshoot, so a long frame still advances only one sprite.
        _timer = 0;
    }
}
