/*
 * Checks IsSameOrSubclassOf on a live Image component: it matches its own type and a base type but
 * not an unrelated one, and a null receiver gives false.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ExtensionTests
{
    [Fact]
    public void IsSameOrSubclassOfTestsTheRuntimeType()
    {
        Component image = new GameObject("Fade").AddComponent<Image>();
        Assert.True(image.IsSameOrSubclassOf<Image>());
        Assert.True(image.IsSameOrSubclassOf<Component>());
        Assert.False(image.IsSameOrSubclassOf<Text>());
        Assert.False(((Component)null).IsSameOrSubclassOf<Component>());
    }
}
