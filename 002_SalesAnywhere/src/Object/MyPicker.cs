/*
 * Picker subclass that adds nothing beyond a public parameterless constructor.
 */
using System;
using Xamarin.Forms;

namespace SalesAnywhere.Object
{
    public class MyPicker : Picker
    {
    #region Constructors

    /// <summary>
    /// Picker
    /// </summary>
    public MyPicker()
    {
    }

    #endregion Constructors
    }
}
