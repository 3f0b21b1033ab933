using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Jalvavel.Agent;
using Jalvavel.Agent.Configuration;
using Jalvavel.Agent.Configuration.Product;
using Jalvavel.Agent.Configuration.Product.Activation;

namespace Licensing
{
    internal static class AgentBootstrap
    {
        private static Lazy<IProductContext> _product;

        static AgentBootstrap()
        {
            _product = new Lazy<IProductContext>( CreateProductContext );
            if ( !ShouldSkipConfiguration( AgentContextHolder.Agent ) )
            {
                ConfigureAgent( AgentContextHolder.Agent );
                ConfigureProduct( Product );
            }
        }

        private static bool ShouldSkipConfiguration( IAgentContext agentContext )
        {
            return false;
        }

        private static void ConfigureLocalBoundStorage( Action<Func<IAgentCommenceConfigurationPhase, IAgentHardwareBoundStorageConfigurationPhase>> setConfiguration )
        {
            Tuple<string, string> location = GetStorageLocation();
            string basePath = location.Item1;
            string relativePath = location.Item2;
            setConfiguration( x => x.WithLocalHardwareBoundStorage( basePath, relativePath ) );
        }

        private static void ConfigureProduct( IProductContext productContext )
        {
            productContext.Configure( x => x
                .WithDefaultStorage()
                .WithActivation( activation => activation
                    .WithTagging( ConfigureActivationTags )
                    .WithTransmission( transmission => transmission
                        .WithDefaultEndpoint()
                        .WithDefaultTimeouts()
                        .WithMonitoring( ConfigureActivationMonitoring )
                        .WithProxy( ConfigureActivationProxy )
                        .CompleteWithDefaults() )
                    .WithDeviceLabel( ConfigureDeviceLabel )
                    .CompleteWithDefaults() )
                .CompleteWithDefaults() );
        }

        private static void ConfigureAgent( IAgentContext agentContext )
        {
            agentContext.Configure( x => x
                .WithStorageConfiguration( DistributorsConfiguration() )
                .WithDistributorConfiguration( EmbeddedLicensesConfiguration )
                .WithEmbeddedLicensesConfiguration( CompletionConfiguration ) );
        }

        private static Func<IAgentCommenceConfigurationPhase, IAgentDistributorsConfigurationPhase> DistributorsConfiguration()
        {
            Func<IAgentCommenceConfigurationPhase, IAgentHardwareBoundStorageConfigurationPhase> hardwareBoundStep = null;
            ConfigureLocalBoundStorage( value => hardwareBoundStep = value );
            Func<IAgentHardwareBoundStorageConfigurationPhase, IAgentExternalStorageConfigurationPhase> hardwareToExternalStep = null;
            Func<IAgentExternalStorageConfigurationPhase, IAgentCloudStorageConfigurationPhase> externalToCloudStep = null;
            Func<IAgentCloudStorageConfigurationPhase, IAgentDistributorsConfigurationPhase> cloudToDistributorsStep = null;
            Func<IAgentCommenceConfigurationPhase, IAgentDistributorsConfigurationPhase> storageConfiguration = null;
            if ( hardwareBoundStep != null || externalToCloudStep != null || hardwareToExternalStep != null || cloudToDistributorsStep != null )
            {
                if ( storageConfiguration != null )
                {
                    throw AmbiguousStorageConfigurationException();
                }
                if ( hardwareBoundStep == null )
                {
                    hardwareBoundStep = x => x.WithoutHardwareBoundStorage();
                }
                if ( hardwareToExternalStep == null )
                {
                    hardwareToExternalStep = x => x.WithoutExternalStorage();
                }
                if ( externalToCloudStep == null )
                {
                    externalToCloudStep = x => x.WithoutCloudStorage();
                }
                if ( cloudToDistributorsStep == null )
                {
                    cloudToDistributorsStep = x => x.WithSoftwarePotentialDistributor().AndInternetDistributor();
                }
                storageConfiguration = x => cloudToDistributorsStep( externalToCloudStep( hardwareToExternalStep( hardwareBoundStep( x ) ) ) );
            }
            else if ( storageConfiguration == null )
            {
                throw MissingStorageConfigurationException( "No Storage Configuration provided", "ConfigureLocalBoundStorage()(with optional ConfigureRemovableStorage()) or ConfigureStorage" );
            }
            return storageConfiguration;
        }

        private static Exception AmbiguousStorageConfigurationException()
        {
            return new Exception( string.Format( CultureInfo.InvariantCulture, "Ambiguous Storage Configuration provided; Licensing Storage cannot be successfully initialized.\r\nPlease ensure that exactly one of the following is in place:\r\nA) an implementation of ConfigureStorage() that invokes its callback correctly\r\nOR B) implementation(s) of ConfigureLocalBoundStorage() and/or ConfigureRemovableStorage() that invoke their callbacks correctly.\r\n\r\nSee the documentation for the the relevant partial methods for further information." ) );
        }

        private static Exception MissingStorageConfigurationException( string problem, string methodName )
        {
            return new Exception( string.Format( CultureInfo.InvariantCulture, problem + " via {0}(); Licensing Storage cannot be successfully initialized.\r\nPlease ensure there is a valid implementation of {0}() that invokes its callback correctly in place.\r\nSee the documentation for the {0}() partial method for further information.", methodName ) );
        }

        private static Func<IAgentDistributorsConfigurationPhase, IAgentEmbeddedLicensesConfigurationPhase> EmbeddedLicensesConfiguration
        {
            get { return x => x.WithoutEmbeddedLicenses(); }
        }

        private static Func<IAgentEmbeddedLicensesConfigurationPhase, IAgentCompletedConfigurationPhase> CompletionConfiguration
        {
            get { return x => x.CompleteWithDefaults(); }
        }

        private static string GetStorageFullPath()
        {
            Tuple<string, string> location = GetStorageLocation();
            return Path.Combine( location.Item1, location.Item2 );
        }

        private static Tuple<string, string> GetStorageLocation()
        {
            string basePath = null;
            ConfigureStorageBasePath( value => basePath = value );
            if ( basePath == null )
            {
                throw MissingStorageConfigurationException( "Storage Location Base path element not correctly configured", "ConfigureStorageBasePath" );
            }
            string relativePath = null;
            ConfigureStorageRelativePath( "Northwind Forecasting", "ZalveFen", "10", value => relativePath = value );
            if ( relativePath == null )
            {
                throw MissingStorageConfigurationException( "Storage Location Relative path suffix not correctly configured", "ConfigureStorageRelativePath" );
            }
            return Tuple.Create( basePath, relativePath );
        }

        private static void ConfigureStorageBasePath( Action<string> setBasePath )
        {
            string basePath = SingleUserStorageStrategy.LocalApplicationDataFolderPath;
            setBasePath( basePath );
        }

        private static void ConfigureStorageRelativePath( string vendorName, string productName, string productVersion, Action<string> setRelativePath )
        {
            string relativePath = Path.Combine( vendorName, productName, productVersion );
            setRelativePath( relativePath );
        }

        [Conditional( "DEBUG" )]
        private static void CheckRelativePathParts( string vendorName, string productName, string productVersion )
        {
            Path.Combine( vendorName, productName, productVersion );
        }

        [Conditional( "DEBUG" )]
        private static void ForbidInvalidDirectoryCharacters( string directoryName )
        {
            if ( directoryName.Intersect( Path.GetInvalidFileNameChars() ).Any() ) 
            {
                throw new Exception( $"The string \"{directoryName}\" contains some characters that are invalid in directory names" );
            }
        }

        [Conditional( "DEBUG" )]
        private static void ThrowIfRelativePathTooLong( string relativePath )
        {
            var estimatedPathLength = 60 + relativePath.Length + 85;
            if ( estimatedPathLength >= 260 )
            {
                throw new Exception( $"The local store relative path is too long ({relativePath}). Please adjust your ConfigureStorageRelativePath implementation to yield a stable result across all environments you intend to deploy to." );
            }
        }

        private static IAgentContext Agent
        {
            get { return AgentContextHolder.Agent; }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        [Obsolete( "Not applicable for normal API usage as SpAgent is effectively a Singleton" )]
        internal static bool IsSameAgentReference( object first, object second )
        {
            throw new NotSupportedException();
        }

        [Obsolete( "Not applicable for normal API usage as SpAgent is effectively a Singleton" )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        internal static bool IsSameAgentInstance( object first, object second )
        {
            throw new NotSupportedException();
        }

        public static IProductContext Product
        {
            get { return _product.Value; }
        }

        private static IProductContext CreateProductContext()
        {
            return ProductAgent.CreateZalvefen_10ProductContext();
        }

        private static IAgentContext ProductAgent
        {
            get { return AgentContextHolder.Agent; }
        }

        private static void ConfigureActivationTags( IActivationTaggingContext context )
        {
        }

        private static void ConfigureActivationMonitoring( IActivationAttemptContext context )
        {
        }

        private static IWebProxy ConfigureActivationProxy( Uri address )
        {
            return null;
        }

        private static void ConfigureDeviceLabel( IActivationDeviceLabelContext context )
        {
            context.SetDeviceLabel( Environment.MachineName );
        }

        public static class StepLogger
        {
            private static void RunStep( string description, Action step )
            {
                Log( description + "..." );
                step();
                Log( "... succeeded." );
            }

            [Conditional( "DEBUG" )]
            private static void LogDebug( string message )
            {
                Log( message );
            }

            private static void Log( string message )
            {
                Console.WriteLine( message );
            }

            internal static class PathMatching
            {
                public static bool ContainsFolderName( string folderName, string[] arguments )
                {
                    return arguments.Any( argument => string.Equals( "-" + folderName, argument, StringComparison.OrdinalIgnoreCase ) );
                }

                public static string FindFolderValue( string folderName, string[] arguments )
                {
                    return arguments
                        .Select( argument =>
                        {
                            string prefix = "-" + folderName + ":";
                            if ( !argument.StartsWith( prefix, StringComparison.OrdinalIgnoreCase ) )
                            {
                                return null;
                            }
                            return argument.Substring( prefix.Length );
                        } )
                        .Where( value => value != null )
                        .FirstOrDefault();
                }
            }
        }

        internal static class AgentContextHolder
        {
            private static readonly Lazy<IAgentContext> _agent = new Lazy<IAgentContext>( CreateAgentContext );

            public static void InitializeStores()
            {
                Stores.Initialize();
            }

            internal static IInitializeStores Stores
            {
                get { return Product.Stores.ForInitialization(); }
            }

            [EditorBrowsable( EditorBrowsableState.Never )]
            [Obsolete( "Not applicable for normal API usage as SpAgent is effectively a Singleton" )]
            internal static bool IsSameAgentHandle( object first, object second )
            {
                throw new NotSupportedException();
            }

            [EditorBrowsable( EditorBrowsableState.Never )]
            [Obsolete( "Not applicable for normal API usage as SpAgent is effectively a Singleton" )]
            internal static bool IsSameAgentToken( object first, object second )
            {
                throw new NotSupportedException();
            }

            private static IAgentContext CreateAgentContext()
            {
                Assembly assembly = typeof( AgentBootstrap ).Assembly;
                Assembly identifyingAssembly = assembly.IsDynamic ? null : assembly;
                return AgentContext.For( "YOUR_SHORT_CODE", identifyingAssembly );
            }

            public static IAgentContext Agent
            {
                get { return _agent.Value; }
            }
        }
    }
}
