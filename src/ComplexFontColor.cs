// The colours that views give text drawn in the complex-script fonts. Those fonts' shader reads the
// text colour as an encoded value, so a view names the colour and ComplexFontData gives the value.
public enum ComplexFontColor
{
    Full,
    Disabled,
    Buy,
    Unlock
}
