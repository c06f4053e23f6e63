/*
 * Pins down LocaleHelper's ordering rules: version parts compare as numbers when numeric and as
 * strings otherwise, string comparison is case-sensitive, and Clamp bounds an int.
 */
using Xunit;

public class LocaleHelperTests
{
    [Fact]
    public void NumericVersionPartsCompareByValue()
    {
        Assert.Equal(1, LocaleHelper.CompareVersions("1.10", "1.9"));
        Assert.Equal(-1, LocaleHelper.CompareVersions("1.9", "1.10"));
        // Leading zeros are ignored, so "01" and "1" are equal parts.
        Assert.Equal(0, LocaleHelper.CompareVersions("01.2", "1.2"));
    }

    [Fact]
    public void NonNumericVersionPartsFallBackToCompareStrings()
    {
        Assert.Equal(1, LocaleHelper.CompareVersions("1.abc", "1.zz"));
        Assert.Equal(-1, LocaleHelper.CompareVersions("1.ab", "1.ac"));
        // No trimming is expected: the leading space makes " zz " sort before "abc".
        Assert.Equal(-1, LocaleHelper.CompareStrings(" zz ", "abc"));
        // Lower case sorts after upper case here.
        Assert.Equal(1, LocaleHelper.CompareStrings("ab", "Ab"));
        Assert.Equal(0, LocaleHelper.CompareStrings("ab", "ab"));
    }

    [Fact]
    public void IsNumericAcceptsDigitsOnly()
    {
        Assert.True(LocaleHelper.IsNumeric("0123"));
        // The empty string counts as numeric.
        Assert.True(LocaleHelper.IsNumeric(string.Empty));
        Assert.False(LocaleHelper.IsNumeric("12a"));
    }

    [Fact]
    public void ClampKeepsValuesInsideTheRange()
    {
        Assert.Equal(1, 0.Clamp(1, 10));
        Assert.Equal(5, 5.Clamp(1, 10));
        Assert.Equal(10, 11.Clamp(1, 10));
    }
}
