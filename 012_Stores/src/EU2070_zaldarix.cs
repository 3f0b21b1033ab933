/*
 * Exports a shared store through MEF, built from a root path and two optional delegates that the
 * container supplies. Most members forward to PermutedExecutionServices.ExecuteMethod with an id
 * string and their arguments in an object array, then cast the returned object to the declared
 * type. Initialize and Uninitialize are written out here. Both resolve a product's directory
 * through kej. Initialize hands that directory to the optional dcm action, while Uninitialize
 * deletes it only when kec finds no files in it, after kex has run.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.ComponentModel.Composition;


    /// <exclude/>
    [Export("ICustomStore", typeof (object))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportMetadata("PermutationId", "zaldarix-4.1.2070.7")]
    [ExportMetadata("TypeId", "4957cfdae5954cfc983891582a6f7126")]
    public sealed class EU2070_zaldarix : Ew2070_zaldarix, G2070_zaldarix, w2070_zaldarix, U2070_zaldarix
    {
        /// <exclude/>
        public readonly Action<DirectoryInfo> dcm;

        /// <exclude/>
        public readonly Action<string> dcn;

        /// <summary>
        /// Imports arrive typed as object, so the body casts them. ai goes to the base constructor,
        /// which stores it in dcl. With AllowDefault, aj and ak are null when nothing is exported,
        /// and the casts then give null. An export of another delegate type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        [ImportingConstructor]
        public EU2070_zaldarix(
            [Import("localLicenseStoreRootPath")] object ai,
            [Import("localFileStoreDirectoryInitializationAction", AllowDefault = true)] object aj,
            [Import("localFileStoreCBAccess", AllowDefault = true)] object ak)
            : base((string)ai)
        {
            // two imports until dynamic access to metadata is clear
            dcm = (Action<DirectoryInfo>)aj;
            // A null import leaves dcn null, since the ?? operand is itself null.
            dcn = (Action<string>)ak ?? null;
        }


        /// <summary>
        /// The empty object array matches the lack of parameters. NoInlining keeps the JIT from
        /// folding this forwarder into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ic () {
            return (string) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "55f58018b8b646daa31b040afcc11218", "7DF1A3DB77C64326A9095B83C097798A", new object[] {} );
        }


        /// <summary>
        /// The getter follows the same forwarding pattern and gets its own NoInlining attribute.
        /// </summary>
        public override string Name {  [MethodImpl(MethodImplOptions.NoInlining)]    get {
             return (string) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "67d66b0c7aea4da789712e55befffbbc", "7DF1A3DB77C64326A9095B83C097798A", new object[] {}); } }


        /// <summary>
        /// productId is the only array element. A non-string result from ExecuteMethod would make
        /// the cast throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override string GetLicensePath (r2070_zaldarix productId) { return (string) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "8dbd2465dc5640e2ba9ce1accf1a9110", "7DF1A3DB77C64326A9095B83C097798A", new object[] {productId }); }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override string GetWritableLicensePath (r2070_zaldarix productId) { return (string) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "40405081bf8d4650b09263d4f0614a47", "7DF1A3DB77C64326A9095B83C097798A", new object[] {productId }); }


        /// <exclude/>
        internal override bool StoreIsLazyInitialized {  [MethodImpl(MethodImplOptions.NoInlining)]    get { return (bool) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "9289f31507e44f7284f5da12b0ec9f19", "7DF1A3DB77C64326A9095B83C097798A", new object[] {} ); } }

        /// <exclude/>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool StoreNeedsMigration(r2070_zaldarix productId)
        { return (bool) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "fd8d402175c2468f9fe1b7069246c810", "7DF1A3DB77C64326A9095B83C097798A", new object[] {productId }); }


        /// <exclude/>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void MigrateStore(r2070_zaldarix productId)
        { Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "8d4cb8412a99463796af918190b0802f", "7DF1A3DB77C64326A9095B83C097798A", new object[] {productId }); }

        /// <summary>
        /// Reachable only through a G2070_zaldarix reference. kej is called even when dcm is null,
        /// and this method itself never creates the directory.
        /// </summary>
        void G2070_zaldarix.Initialize(r2070_zaldarix productId)
        {
            var directoryInfo = kej(productId);
            // With no imported initialization action, nothing else happens.
            dcm?.Invoke(directoryInfo);
        }

        bool G2070_zaldarix.Uninitialize(r2070_zaldarix productId)
        {
            var directoryInfo = kej(productId);
            // A directory that does not exist counts as already removed, and the method falls
            // through to return true.
            if (directoryInfo.Exists)
            {
                // Any file that kec reports under the directory's full path blocks removal. The
                // method returns false and touches nothing.
                if (kec(directoryInfo.FullName).Any())
                {
                    return false;
                }

                // kex must run before Delete. The parameterless DirectoryInfo.Delete throws
                // IOException if the directory still holds files or subdirectories.
                kex(productId);

                directoryInfo.Delete();
            }

            return true;
        }

        /// <summary>
        /// Explicit implementation, callable only through a U2070_zaldarix reference. Both
        /// productId and name are passed in order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string U2070_zaldarix.GetFolder(r2070_zaldarix productId, string name) {
            return (string) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "d9440c19230540779c73f754476e755c", "7DF1A3DB77C64326A9095B83C097798A", new object[] {productId,name }); }


        /// <summary>
        /// The path is forwarded unchanged, with no null or existence check here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void InitializeAccess(string path) { Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "f814abd2765a4061a210d70d1cc7c219", "7DF1A3DB77C64326A9095B83C097798A", new object[] {path }); }
    }
