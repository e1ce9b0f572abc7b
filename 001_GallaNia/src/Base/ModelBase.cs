namespace GallaNia.Base
{
    /// <summary>
    /// Base class of the models that the windows show and bind to.
    /// </summary>
    public abstract class ModelBase
    {
    }
}
