/*
 * Scene component holding the animated sprites for each element in active and deactivated form,
 * reachable through a static instance set in Awake. The Element extension forwards to it, so it
 * works only once that Awake has run.
 */
using UnityEngine;

using static Puzzle;

public class TemplateElements : MonoBehaviour
{
    public static TemplateElements instance;

    public ItemAsset.AnimatedSprite missingDisplay;

    public ItemAsset.AnimatedSprite fire;
    public ItemAsset.AnimatedSprite green;
    public ItemAsset.AnimatedSprite power;
    public ItemAsset.AnimatedSprite steam;
    public ItemAsset.AnimatedSprite water;

    public ItemAsset.AnimatedSprite fireDeactivated;
    public ItemAsset.AnimatedSprite greenDeactivated;
    public ItemAsset.AnimatedSprite powerDeactivated;
    public ItemAsset.AnimatedSprite steamDeactivated;
    public ItemAsset.AnimatedSprite waterDeactivated;

    public Sprite defaultFace;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Blue uses the water set, Red fire, Green green, Steam steam and Energy power; None or any
    /// other value gives missingDisplay whatever enabledVersion is.
    /// </summary>
    public ItemAsset.AnimatedSprite GetAnimatedSpriteForElement(Element element, bool enabledVersion = true)
    {
        switch (element)
        {
            case Element.Blue:
                return enabledVersion ? water: waterDeactivated;
            case Element.Red:
                return enabledVersion ?fire: fireDeactivated;
            case Element.Green:
                return enabledVersion ?green: greenDeactivated;
            case Element.Steam:
                return enabledVersion ?steam: steamDeactivated;
            case Element.Energy:
                return enabledVersion ?power: powerDeactivated;
            default:
                return missingDisplay;
        }
    }
}

public static class ElementExtensions
{
    public static ItemAsset.AnimatedSprite GetSprite(this Element element, bool enabled = true)
    {
        return TemplateElements.instance.GetAnimatedSpriteForElement(element, enabled);
    }
}
