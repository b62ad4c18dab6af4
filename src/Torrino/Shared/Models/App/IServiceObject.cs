namespace Torrino.Shared.Models.App
{
    /// <summary>
    /// Encapsulates that a service support Start/Restart/Stop operation and provide logging capability
    /// </summary>
    public interface IServiceObject
    {
        /// <summary>
        /// Call to initialise all resources and start service operation
        /// </summary>
        void Start();

        /// <summary>
        /// Call to cancel all service operations, clear resources and exit
        /// </summary>
        void Stop();

        /// <summary>
        /// Call to cancel all service operations, clear resources and restart
        /// </summary>
        void Restart();

        /// <summary>
        /// Populated during Start/Restart/Stop operations
        /// </summary>
        string LastMessage { get; set; }
    }
}
