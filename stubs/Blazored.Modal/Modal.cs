// Stand-in for the Blazored.Modal package (not served here): the members the client calls.
using Blazored.Modal.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Blazored.Modal
{
    public class ModalParameters
    {
        internal Dictionary<string, object?> Values { get; } = new();

        public ModalParameters Add(string parameterName, object? value)
        {
            Values[parameterName] = value;
            return this;
        }
    }

    public interface IModalReference
    {
        Task<ModalResult> Result { get; }
    }

    /// <summary>One open dialog; cascaded to the component shown in it.</summary>
    public class BlazoredModalInstance : IModalReference
    {
        private readonly TaskCompletionSource<ModalResult> result = new(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly ModalService service;

        internal BlazoredModalInstance(ModalService service, string title, Type componentType, ModalParameters parameters)
        {
            this.service = service;
            Title = title;
            ComponentType = componentType;
            Parameters = parameters;
        }

        public string Title { get; }
        public Type ComponentType { get; }
        public ModalParameters Parameters { get; }
        public Task<ModalResult> Result => result.Task;

        public Task CloseAsync(ModalResult modalResult)
        {
            service.Remove(this);
            result.TrySetResult(modalResult);
            return Task.CompletedTask;
        }

        public Task CancelAsync() => CloseAsync(ModalResult.Cancel());
    }

    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddBlazoredModal(this IServiceCollection services)
            => services.AddScoped<IModalService, ModalService>();
    }
}

namespace Blazored.Modal.Services
{
    public class ModalResult
    {
        public bool Confirmed { get; private init; }
        public object? Data { get; private init; }

        public static ModalResult Ok(object? data = null) => new() { Confirmed = true, Data = data };

        /// <summary>
        /// This result leaves Confirmed false and has no Cancelled member. Blazored.Modal's
        /// ModalResult also exposes Cancelled, which is true for a cancel.
        /// </summary>
        public static ModalResult Cancel() => new();
    }

    public interface IModalService
    {
        IModalReference Show<T>(string title, ModalParameters parameters) where T : Microsoft.AspNetCore.Components.IComponent;
    }

    public class ModalService : IModalService
    {
        private readonly List<BlazoredModalInstance> open = new();

        internal event Action? Changed;

        internal IReadOnlyList<BlazoredModalInstance> Open
        {
            get { lock (open) return open.ToList(); }
        }

        public IModalReference Show<T>(string title, ModalParameters parameters) where T : Microsoft.AspNetCore.Components.IComponent
        {
            var instance = new BlazoredModalInstance(this, title, typeof(T), parameters);
            lock (open) open.Add(instance);
            Changed?.Invoke();
            return instance;
        }

        internal void Remove(BlazoredModalInstance instance)
        {
            lock (open) open.Remove(instance);
            Changed?.Invoke();
        }
    }
}
