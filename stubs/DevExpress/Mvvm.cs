// Stand-in for DevExpress.Mvvm.Native (DevExpress 22.1): MayBe.With, the null-passing step that
// PLS's ComboBoxEditEx chains.
using System;

namespace DevExpress.Mvvm.Native
{
    public static class MayBe
    {
        public static TR With<TI, TR>(this TI input, Func<TI, TR> evaluator)
            where TI : class
            where TR : class
        {
            return input == null ? null : evaluator(input);
        }
    }
}
