/*
 * Moves the red, green and blue of a SpriteRenderer or UI Image in a straight line toward a target
 * colour and leaves alpha as it is. StartGoingNextColor, or GoToNextRandomColor, sets the target,
 * the direction of each channel and the full distance to cover. After that, Update must be called
 * every frame with the same renderer until IsAnimationOver becomes true. Update does nothing while
 * that flag is true, and the flag is true right after construction.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorAnimator
{
    float _transparency;
    /// <summary>
    /// Full distance from the start colour to the target. Each frame adds deltaColor × deltaTime ×
    /// speed, so with speed 1 the trip takes about one second.
    /// </summary>
    Color _deltaColor;
    Color _targetColor;
    /// <summary>
    /// +1 when the channel rises toward the target and -1 when it falls. Multiplying both sides of
    /// a comparison by it lets one &gt;= test mean "reached or passed the target" in either
    /// direction.
    /// </summary>
    int _goToSignR;
    int _goToSignG;
    int _goToSignB;
    float _speed;
    public ColorAnimator(float transparency)
    {
        _transparency = transparency;
        IsAnimationOver = true;
    }

    public bool IsAnimationOver
    {
        get; private set;
    }

    public void Update(float deltaTime, SpriteRenderer renderer)
    {
        if (!IsAnimationOver)
        {
            Color newColor = GetUpdatedColor(deltaTime, renderer.color);
            renderer.color = new Color(newColor.r, newColor.g, newColor.b, renderer.color.a);
            CheckIfAnimationOver(newColor);
        }
    }

    public void Update(float deltaTime, Image renderer)
    {
        if (!IsAnimationOver)
        {
            Color newColor = GetUpdatedColor(deltaTime, renderer.color);
            renderer.color = new Color(newColor.r, newColor.g, newColor.b, renderer.color.a);
            CheckIfAnimationOver(newColor);
        }
    }

    private void CheckIfAnimationOver(Color newColor)
    {
        // The animation ends only when all three channels have reached the target; alpha is never
        // checked.
        if (newColor.r * _goToSignR >= _targetColor.r * _goToSignR &&
            newColor.g * _goToSignG >= _targetColor.g * _goToSignG &&
            newColor.b * _goToSignB >= _targetColor.b * _goToSignB)
        {
            IsAnimationOver = true;
        }
    }

    private Color GetUpdatedColor(float deltaTime, Color currentColor)
    {
        // Example: red going from 0.2 to 0.8 gives a delta of 0.6. With speed 2 and deltaTime 0.1,
        // each call adds 0.12, so red reaches 0.8 on the fifth call.
        Color newColor = new Color(
            currentColor.r + _deltaColor.r * deltaTime * _speed,
            currentColor.g + _deltaColor.g * deltaTime * _speed,
            currentColor.b + _deltaColor.b * deltaTime * _speed,
            currentColor.a);

        // A channel that overshot is set back to the target, so the final colour is exactly the
        // target and the end test in CheckIfAnimationOver passes.
        if (newColor.r * _goToSignR >= _targetColor.r * _goToSignR)
        {
            newColor.r = _targetColor.r;
        }
        if (newColor.g * _goToSignG >= _targetColor.g * _goToSignG)
        {
            newColor.g = _targetColor.g;
        }
        if (newColor.b * _goToSignB >= _targetColor.b * _goToSignB)
        {
            newColor.b = _targetColor.b;
        }
        return newColor;
    }

    void ApplyColor(Color goToColor, SpriteRenderer renderer)
    {
    }

    public void GoToNextRandomColor(Color currentColor, float speed)
    {
        Color targetColor = GetRandomColor();
        StartGoingNextColor(targetColor, currentColor, speed);
    }

    public Color GetRandomColor()
    {
        // Random.Range with integers excludes the upper bound, so the colour belongs to one of the
        // numbers 1 through 9.
        return CellAnimationObjects.GetNumberColor(Random.Range(1, 10), _transparency);
    }

    public void StartGoingNextColor(Color targetColor, Color currentColor, float speed)
    {
        IsAnimationOver = false;
        _speed = speed;
        _targetColor = targetColor;
        // A channel that already equals the target gets +1 and a zero delta, so it counts as
        // finished at once.
        _goToSignR = currentColor.r > _targetColor.r ? -1 : 1;
        _goToSignG = currentColor.g > _targetColor.g ? -1 : 1;
        _goToSignB = currentColor.b > _targetColor.b ? -1 : 1;
        _deltaColor = new Color(_targetColor.r - currentColor.r, _targetColor.g - currentColor.g, _targetColor.b - currentColor.b);
    }
}
