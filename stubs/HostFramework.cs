// Stand-in for the desktop trading host's framework (Puzzle.*, I4Framework): the service contracts
// the plug-in implements, the enums and helpers it names, and the host services it resolves through
// ServiceLocator (logs, global settings, the notify platform, work sets and stores), each with a
// small working implementation. The host itself, with its windows and widgets, is not rebuilt.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using CommonServiceLocator;
using Puzzle.Interfaces.Infrastructure;
using Puzzle.Predefine;
using Puzzle.Predefine.Domains.Infrastructure;
using Puzzle.Predefine.Enum;
using Puzzle.Predefine.Interfaces.Infrastructure;
using Puzzle.Predefine.Interfaces.Services;

namespace Puzzle.Predefine.Interfaces.Services.Quote
{
    /// <summary>
    /// The host's symbol-information contract; the host calls its members on the service.
    /// </summary>
    public interface ISymbolInfoService
    {
    }

    /// <summary>
    /// The host's quote contract; the host calls its members on the service.
    /// </summary>
    public interface IQuoteService
    {
    }
}

namespace Puzzle.Predefine
{
    public enum PredefineEvent
    {
        SymbolInfoUpdateEvent
    }
}

namespace Puzzle.Predefine.Enum
{
    public enum MarginIsIntegerTypeEnum
    {
        No,
        Yes
    }
}

namespace Puzzle.Predefine.Enum.Services.Quote
{
    public enum HistoryType
    {
        All,
        Minute1,
        Day1,
        Month1,
        OptionMinute1,
        OptionSettlement1
    }
}

namespace Puzzle.Predefine.Enums.Service.Quote
{
    /// <summary>
    /// The data type a history reply carries: the one its request asked for.
    /// </summary>
    public enum eTC_DataType
    {
        tcdtTimeAndSales = 2,
        tcdtPriceByVolume = 3,
        tcdtTechAnalysisMinK = 4,
        tcdtTechAnalysisDayK = 5,
        tcdtMinVol = 9,
        tcdtMinVolT = 10,
        tcdtTechAnalysisDayVol = 19,
        tcdtOLGreeksSec = 20
    }
}

namespace Puzzle.Predefine.Utilities
{
    public static class Utility
    {
        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}

namespace I4Framework
{
    /// <summary>
    /// The host's resource texts and stored application properties; a key the host has not set
    /// gives the default passed in.
    /// </summary>
    public static class Func
    {
        public static ConcurrentDictionary<string, object> Resources { get; } = new ConcurrentDictionary<string, object>();
        public static ConcurrentDictionary<string, object> AppCommonProperties { get; } = new ConcurrentDictionary<string, object>();
        public static ConcurrentDictionary<string, object> AppGlobalPermanentData { get; } = new ConcurrentDictionary<string, object>();

        public static object GetResource(string key, object defaultValue)
        {
            return Resources.TryGetValue(key, out object value) ? value : defaultValue;
        }

        public static object GetAppCommonProperty(string key, object defaultValue)
        {
            return AppCommonProperties.TryGetValue(key, out object value) ? value : defaultValue;
        }

        public static object GetAppGlobalPermanentData(string key, object defaultValue)
        {
            return AppGlobalPermanentData.TryGetValue(key, out object value) ? value : defaultValue;
        }
    }
}

namespace Puzzle.Predefine.Interfaces.Services
{
    public interface IGobalSetting
    {
        /// <summary>
        /// 1 shortens large dollar Greeks to 萬/億 units.
        /// </summary>
        int ShortDollarGreeks { get; }

        MarginIsIntegerTypeEnum MarginIsIntegerType { get; }
    }
}

namespace Puzzle.Predefine.Interfaces.Infrastructure
{
    /// <summary>
    /// A work set: each context fed to it reaches the store it is bound to.
    /// </summary>
    public interface IMassiveEventService
    {
        void Feed(EPDedicatedEventBase context);
    }
}

namespace Puzzle.Interfaces.Infrastructure
{
    public interface ICommonLogs
    {
        void Debug(string message);
        void Debug(object sender, string message);
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
        void Error(object sender, Exception exception);
        void Error(string message, int line, string member, string file);
    }

    public interface IEventPlatform
    {
        void Publish();
    }

    public interface IEventPlatformFactory
    {
        IEventPlatform CreateNotifyEventPlatform(PredefineEvent predefineEvent);
    }

    /// <summary>
    /// A store: it runs its task with the Key and Value of every context it is fed.
    /// </summary>
    public interface IDedicatedEventService
    {
        void Feed(EPDedicatedEventBase context);
    }

    public interface IDedicatedEventServiceFactory
    {
        IDedicatedEventService CreateDedicatedEventService(string id,
            Action<string, object, Dictionary<string, object>, Dictionary<string, object>> task);

        IMassiveEventService CreateMassiveEventService(string id, IDedicatedEventService store);
    }
}

namespace Puzzle.Host
{
    /// <summary>
    /// The host's service container, installed as the ServiceLocator provider.
    /// </summary>
    public class HostServiceLocator : ServiceLocatorImplBase
    {
        private readonly ConcurrentDictionary<Type, object> _services = new ConcurrentDictionary<Type, object>();

        /// <summary>
        /// Installs a locator holding the host services the plug-in resolves, logging to log.
        /// </summary>
        public static HostServiceLocator Start(TextWriter log)
        {
            HostServiceLocator locator = new HostServiceLocator()
                .Register<ICommonLogs>(new CommonLogs(log))
                .Register<IGobalSetting>(new GobalSetting())
                .Register<IEventPlatformFactory>(new EventPlatformFactory())
                .Register<IDedicatedEventServiceFactory>(new DedicatedEventServiceFactory());
            ServiceLocator.SetLocatorProvider(() => locator);
            return locator;
        }

        public HostServiceLocator Register<T>(T service)
        {
            _services[typeof(T)] = service;
            return this;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            if (_services.TryGetValue(serviceType, out object service))
            {
                return service;
            }
            throw new KeyNotFoundException(serviceType.FullName + " is not registered");
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            if (_services.TryGetValue(serviceType, out object service))
            {
                yield return service;
            }
        }
    }

    /// <summary>
    /// Writes one line per entry: the level, then the message.
    /// </summary>
    public class CommonLogs : ICommonLogs
    {
        private readonly TextWriter _writer;

        public CommonLogs(TextWriter writer)
        {
            _writer = TextWriter.Synchronized(writer);
        }

        public void Debug(string message) => Write("DEBUG", message);
        public void Debug(object sender, string message) => Write("DEBUG", sender.GetType().Name + " " + message);
        public void Info(string message) => Write("INFO", message);
        public void Warn(string message) => Write("WARN", message);
        public void Error(string message) => Write("ERROR", message);
        public void Error(string message, Exception exception) => Write("ERROR", message + " " + exception);
        public void Error(object sender, Exception exception) => Write("ERROR", sender.GetType().Name + " " + exception);
        public void Error(string message, int line, string member, string file) => Write("ERROR", member + "(" + line + ") " + message);

        private void Write(string level, string message)
        {
            _writer.WriteLine(level + " " + message);
            _writer.Flush();
        }
    }

    public class GobalSetting : IGobalSetting
    {
        public int ShortDollarGreeks { get; set; }

        public MarginIsIntegerTypeEnum MarginIsIntegerType { get; set; }
    }

    /// <summary>
    /// One notify platform per event; the host listens on Published.
    /// </summary>
    public class EventPlatformFactory : IEventPlatformFactory
    {
        private readonly ConcurrentDictionary<PredefineEvent, NotifyEventPlatform> _platforms
            = new ConcurrentDictionary<PredefineEvent, NotifyEventPlatform>();

        public IEventPlatform CreateNotifyEventPlatform(PredefineEvent predefineEvent)
        {
            return _platforms.GetOrAdd(predefineEvent, e => new NotifyEventPlatform());
        }
    }

    public class NotifyEventPlatform : IEventPlatform
    {
        public event Action Published;

        public void Publish()
        {
            Published?.Invoke();
        }
    }

    public class DedicatedEventServiceFactory : IDedicatedEventServiceFactory
    {
        private readonly Dictionary<string, object> _shareCache = new Dictionary<string, object>();

        public IDedicatedEventService CreateDedicatedEventService(string id,
            Action<string, object, Dictionary<string, object>, Dictionary<string, object>> task)
        {
            return new DedicatedEventService(task, _shareCache);
        }

        public IMassiveEventService CreateMassiveEventService(string id, IDedicatedEventService store)
        {
            return new MassiveEventService(store);
        }
    }

    /// <summary>
    /// Keeps the latest value per key and runs its task for each context, one context at a time
    /// across all stores.
    /// </summary>
    public class DedicatedEventService : IDedicatedEventService
    {
        private readonly Action<string, object, Dictionary<string, object>, Dictionary<string, object>> _task;
        private readonly Dictionary<string, object> _cache = new Dictionary<string, object>();
        private readonly Dictionary<string, object> _shareCache;

        public DedicatedEventService(Action<string, object, Dictionary<string, object>, Dictionary<string, object>> task,
            Dictionary<string, object> shareCache)
        {
            _task = task;
            _shareCache = shareCache;
        }

        public void Feed(EPDedicatedEventBase context)
        {
            lock (_shareCache)
            {
                _cache[context.Key] = context.Value;
                _task(context.Key, context.Value, _cache, _shareCache);
            }
        }
    }

    public class MassiveEventService : IMassiveEventService
    {
        private readonly IDedicatedEventService _store;

        public MassiveEventService(IDedicatedEventService store)
        {
            _store = store;
        }

        public void Feed(EPDedicatedEventBase context)
        {
            _store.Feed(context);
        }
    }
}
