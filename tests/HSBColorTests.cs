/*
 * Checks that HSBColor converts to and from Color within 0.0001, and that Lerp takes the short way
 * round the hue circle with the hue of the coloured end.
 */
using UnityEngine;
using Xunit;

public class HSBColorTests
{
    [Fact]
    public void FromColorAndToColorRoundTrip()
    {
        Color[] colors = { new Color(1, 0, 0), new Color(1, 1, 0), new Color(0, .5f, 1), new Color(.8f, .2f, .6f, .5f), new Color(.5f, .5f, .5f), new Color(0, 0, 0) };
        foreach (Color color in colors)
        {
            Color back = HSBColor.FromColor(color).ToColor();
            Assert.Equal(color.r, back.r, 1e-4f);
            Assert.Equal(color.g, back.g, 1e-4f);
            Assert.Equal(color.b, back.b, 1e-4f);
            Assert.Equal(color.a, back.a, 1e-4f);
        }
        // Yellow and magenta give hues 1/6 and 5/6, and gray prints with hue and saturation 0.
        Assert.Equal(1f / 6f, HSBColor.FromColor(new Color(1, 1, 0)).h, 1e-4f);
        Assert.Equal(5f / 6f, HSBColor.FromColor(new Color(1, 0, 1)).h, 1e-4f);
        Assert.Equal("H:0 S:0 B:0.5", HSBColor.FromColor(new Color(.5f, .5f, .5f)).ToString());
    }

    [Fact]
    public void LerpTakesTheShortWayRoundAndTheHueOfTheColouredEnd()
    {
        // From 0.9 to 0.1 the short way crosses 1, a distance of 0.2; a quarter of it is 0.05,
        // which gives 0.95.
        HSBColor across = HSBColor.Lerp(new HSBColor(.9f, 1, 1), new HSBColor(.1f, 1, 1), .25f);
        Assert.Equal(.95f, across.h, 1e-4f);

        // Black has brightness 0, so the result takes hue 0.6 and saturation 0.8 from the other
        // end, and only the brightness blends, to 0.5.
        HSBColor fromBlack = HSBColor.Lerp(new HSBColor(.3f, .2f, 0), new HSBColor(.6f, .8f, 1), .5f);
        Assert.Equal(.6f, fromBlack.h);
        Assert.Equal(.8f, fromBlack.s);
        Assert.Equal(.5f, fromBlack.b);

        // Gray has saturation 0, so the hue comes from the coloured end while saturation blends
        // from 0 to 0.8, giving 0.4.
        HSBColor fromGray = HSBColor.Lerp(new HSBColor(.3f, 0, .5f), new HSBColor(.6f, .8f, 1), .5f);
        Assert.Equal(.6f, fromGray.h);
        Assert.Equal(.4f, fromGray.s, 1e-4f);
    }
}
