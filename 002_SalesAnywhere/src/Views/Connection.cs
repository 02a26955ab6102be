namespace SalesAnywhere.Views
{
    /// <summary>
    /// The drawer header's binding context in MasterDetail: the image source its logo binds to.
    /// </summary>
    public class Connection<T>
    {
        public T Image { get; }

        public Connection(T image)
        {
            Image = image;
        }
    }
}
