// Stand-in for the Topshelf service host, which NuGet does not serve here: only the members that
// Program.Main calls. It runs the service as Topshelf does from a console, until Control+C;
// installing it as a Windows service is not rebuilt, and the Windows-only settings only keep
// their values.
using System;
using System.Threading;

namespace Topshelf
{
    public static class HostFactory
    {
        /// <summary>
        /// Returns nothing in this stub, where Topshelf's Run returns a TopshelfExitCode.
        /// </summary>
        public static void Run(Action<HostConfigurator> configure)
        {
            var host = new HostConfigurator();
            configure(host);
            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            host.Start();
            Console.WriteLine("The {0} service is now running, press Control+C to exit.", host.DisplayName);
            stopped.WaitOne();
            host.Stop();
        }
    }

    /// <summary>
    /// Empty here, while Topshelf's HostControl lets a service stop or restart its host.
    /// </summary>
    public class HostControl
    {
    }

    public class HostConfigurator
    {
        private Action _start;
        private Action _stop;

        public string ServiceName { get; private set; }
        public string DisplayName { get; private set; }
        public string Description { get; private set; }
        public bool LocalSystem { get; private set; }
        public bool EventLogDependency { get; private set; }
        public bool AutomaticStart { get; private set; }

        public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
        {
            var service = new ServiceConfigurator<T>();
            configure(service);
            var control = new HostControl();
            T instance = null;
            // The bools the callbacks return are ignored here; Topshelf treats false from
            // WhenStarted as a failed start.
            _start = () =>
            {
                instance = service.Factory(ServiceName);
                service.Started(instance, control);
            };
            _stop = () => service.Stopped(instance, control);
        }

        public void RunAsLocalSystem() => LocalSystem = true;
        public void SetServiceName(string name) => ServiceName = name;
        public void SetDisplayName(string name) => DisplayName = name;
        public void SetDescription(string description) => Description = description;
        public void DependsOnEventLog() => EventLogDependency = true;
        public void StartAutomatically() => AutomaticStart = true;

        internal void Start() => _start();
        internal void Stop() => _stop();
    }

    public class ServiceConfigurator<T> where T : class
    {
        internal Func<string, T> Factory;
        internal Func<T, HostControl, bool> Started;
        internal Func<T, HostControl, bool> Stopped;

        public void ConstructUsing(Func<string, T> factory) => Factory = factory;
        public void WhenStarted(Func<T, HostControl, bool> start) => Started = start;
        public void WhenStopped(Func<T, HostControl, bool> stop) => Stopped = stop;
    }
}
