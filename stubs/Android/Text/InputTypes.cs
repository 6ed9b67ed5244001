// Stand-in for Android.Text: the InputTypes flags of an edit field (android.text.InputType values).
using System;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        /// <summary>
        /// Android also defines number and datetime variations and flags; this stub does not.
        /// </summary>
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4, MaskClass = 15,
        TextVariationUri = 16, TextVariationEmailAddress = 32, TextVariationEmailSubject = 48, TextVariationShortMessage = 64,
        TextVariationLongMessage = 80, TextVariationPersonName = 96, TextVariationPostalAddress = 112, TextVariationPassword = 128,
        TextVariationVisiblePassword = 144, TextVariationWebEditText = 160, TextVariationFilter = 176, TextVariationPhonetic = 192,
        TextVariationWebEmailAddress = 208, TextVariationWebPassword = 224, MaskVariation = 4080,
        TextFlagCapCharacters = 4096, TextFlagCapWords = 8192, TextFlagCapSentences = 16384, TextFlagAutoCorrect = 32768,
        TextFlagAutoComplete = 65536, TextFlagMultiLine = 131072, TextFlagImeMultiLine = 262144, TextFlagNoSuggestions = 524288,
        MaskFlags = 16773120,
    }
}
