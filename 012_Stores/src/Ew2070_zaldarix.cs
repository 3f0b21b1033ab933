/*
 * Defines an abstract store base that keeps a root path in dcl and declares internal abstract
 * hooks for license paths, migration, lazy initialization and access setup. Subclasses supply
 * those hooks, and public wrappers b, e, f, g, h and i expose them. Its own file operations
 * forward to PermutedExecutionServices.ExecuteMethod. The companion types are small.
 * EF2070_zaldarix tests access rules. ET2070_zaldarix deletes one file. ES, EQ, EG and Ef each
 * carry a store and a product id, and in a single method they read, create or overwrite the file
 * whose path kek returns.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Jalvavel.Agent.Local.Core.Stores;


    /// <exclude/>
    public abstract class  Ew2070_zaldarix : J2070_zaldarix, Q2070_zaldarix, f2070_zaldarix, KK2070_zaldarix
    {
        /// <exclude/>
        public readonly string dcl;
        /// <summary>
        /// Subclasses must implement this. It is read only through e().
        /// </summary>
        internal abstract bool StoreIsLazyInitialized
        {
            get;
        }

        internal abstract void InitializeAccess(string path);
        public abstract string Name
        {
            get;
        }
        internal abstract string GetLicensePath(r2070_zaldarix productId);
        public abstract string ic();
        internal abstract string GetWritableLicensePath(r2070_zaldarix productId);
        internal abstract bool StoreNeedsMigration(r2070_zaldarix productId);
        internal abstract void MigrateStore(r2070_zaldarix productId);

        /// <exclude/>
        internal Ew2070_zaldarix(string a)
        {
            // The constructor is internal, so only derived types in this assembly can call it. The
            // path is stored without validation.
            dcl = a;
        }


        /// <summary>
        /// Returns a sequence of string and byte-array tuples for the product. ked produces the
        /// same tuple type from one FileInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<Tuple<string, byte[]>> ce (r2070_zaldarix productId) { return (IEnumerable<Tuple<string, byte[]>>) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "a621bb3acc1749b4a4b1babea5f2720f", "7DF1A3DB77C64326A9095B83C097798A", new object[] {productId }); }


        /// <summary>
        /// Uninitialize passes a directory's full path here and treats any returned FileInfo as
        /// proof that the directory is not empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FileInfo> kec (string c) { return (IEnumerable<FileInfo>) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "2e48ca73cf4c47209331d832a25c07df", "7DF1A3DB77C64326A9095B83C097798A", new object[] {c }); }


        /// <summary>
        /// Because it is static, null is passed as the instance argument to ExecuteMethod.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Tuple<string, byte[]> ked (FileInfo d) { return (Tuple<string, byte[]>) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (null, "bfc8f95ef75741d4bdee7d8c9e78af57", "7DF1A3DB77C64326A9095B83C097798A", new object[] {d }); }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool wd (string activationKey, r2070_zaldarix productId) { return (bool) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "3044677980b447ceb62bd9d6663f92a7", "7DF1A3DB77C64326A9095B83C097798A", new object[] {activationKey,productId }); }


        /// <summary>
        /// The arguments go to ExecuteMethod in the order licenseData, activationKey, productId.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ws (byte[] licenseData, string activationKey, r2070_zaldarix productId) { Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "99313376200d48cfb3741c916011ef76", "7DF1A3DB77C64326A9095B83C097798A", new object[] {licenseData,activationKey,productId }); }

        public string ahf
        { [MethodImpl(MethodImplOptions.NoInlining)]
    get { return (string) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "b42030fad89045c18d61ed387df3a242", "7DF1A3DB77C64326A9095B83C097798A", new object[] {} ); } }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public string wr () { return (string) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "fc807aa780ba41e3942ecc09578ed926", "7DF1A3DB77C64326A9095B83C097798A", new object[] {} ); }


        /// <summary>
        /// Explicit interface member, reachable only through an f2070_zaldarix reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
    void f2070_zaldarix.Verify (r2070_zaldarix productId) { Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "52affd10878d4e27aa1ea177fe4b5993", "7DF1A3DB77C64326A9095B83C097798A", new object[] {productId }); }


        /// <summary>
        /// Initialize and Uninitialize both start from the DirectoryInfo this returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DirectoryInfo kej (r2070_zaldarix n) { return (DirectoryInfo) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "e513624d6da646d3888ee51a614821b0", "7DF1A3DB77C64326A9095B83C097798A", new object[] {n }); }


        /// <summary>
        /// ES, EQ, EG and Ef each open, create or write the file at the path this returns for their
        /// product.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string kek (r2070_zaldarix o) { return (string) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "7eab032b1e9548f5b5072654f892e198", "7DF1A3DB77C64326A9095B83C097798A", new object[] {o }); }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool viv (r2070_zaldarix productId) { return (bool) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "2e5c9a1eabf74782984f2a82c59dc417", "7DF1A3DB77C64326A9095B83C097798A", new object[] {productId }); }


        /// <summary>
        /// Uninitialize calls this between the empty-directory check and the directory delete.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void kex (r2070_zaldarix ac) { Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (this, "f3de2e67d32941e9a8ff26517224266e", "7DF1A3DB77C64326A9095B83C097798A", new object[] {ac }); }

        /// <summary>
        /// Each of b, e, f, g, h and i is a public pass-through to one internal abstract member. It
        /// returns the override's result unchanged, with no checks of its own.
        /// </summary>
        public string b(r2070_zaldarix productId)
        {
            return GetLicensePath(productId);
        }

        public bool e()
        {
            return StoreIsLazyInitialized;
        }

        public string f(r2070_zaldarix productId)
        {
            return GetWritableLicensePath(productId);
        }

        public bool g(r2070_zaldarix productId)
        {
            return StoreNeedsMigration(productId);
        }

        /// <summary>
        /// The path reaches InitializeAccess as given, with no null check here.
        /// </summary>
        public void h(string path)
        {
            InitializeAccess(path);
        }

        public void i(r2070_zaldarix productId)
        {
            MigrateStore(productId);
        }


    /// <exclude/>
    [Serializable]
    public sealed class EF2070_zaldarix
    {
        /// <exclude/>
        public static readonly EF2070_zaldarix j = new EF2070_zaldarix();

        /// <exclude/>
        public static Func<FileSystemAccessRule, bool> k;

        /// <exclude/>
        public static Func<FileSystemAccessRule, FileSystemRights> l;

        /// <exclude/>
        public static Func<FileSystemRights, bool> m;

        /// <exclude/>
        public EF2070_zaldarix()
        {

        }

        /// <exclude/>
            public bool dqr(FileSystemAccessRule af)
            {
                // Only Allow rules give true, and Deny rules give false.
                return af.AccessControlType == AccessControlType.Allow;
            }

            /// <exclude/>
            public FileSystemRights dqs(FileSystemAccessRule ag)
            {
                // Returns the rule's rights as a flags value, which may combine several
                // permissions.
                return ag.FileSystemRights;
            }

            /// <exclude/>
            public bool dqt(FileSystemRights ah)
            {
                // HasFlag needs every bit of Write to be set, and Write combines WriteData,
                // AppendData, WriteExtendedAttributes and WriteAttributes. So FullControl gives
                // true, while a right of WriteData alone gives false.
                return ah.HasFlag(FileSystemRights.Write);
            }
}

    /// <exclude/>
    public sealed class ET2070_zaldarix
    {
        /// <exclude/>
        public string dnd;


            /// <exclude/>
            public void jlx ()
            {
                // File.Delete raises no error when the file is absent. It throws when dnd is null
                // or empty.
                File.Delete(dnd);
            }
}

    #region FixAppDomain
    /// <exclude/>
    public sealed class ES2070_zaldarix
    {
        /// <exclude/>
        public Ew2070_zaldarix ojx;

        /// <exclude/>
        public r2070_zaldarix ojy;

        /// <exclude/>
        public byte[] ojz;

        #region CrossAppDomains
        /// <exclude/>
        public void xgt ()
        {
            // FileMode.Open throws FileNotFoundException if the file is missing.
            // FileShare.ReadWrite lets other handles keep reading and writing it meanwhile. The
            // bytes land in ojz for the caller to read after xgt returns.
            using (FileStream fileStream = new FileStream(this.ojx.kek(this.ojy), FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 51))
                this.ojz = fileStream.ToByteArray();
        }
        #endregion
    }
    #endregion

    #region FixAppDomain
    /// <exclude/>
    public sealed class EQ2070_zaldarix
    {
        /// <exclude/>
        public Ew2070_zaldarix frd;

        /// <exclude/>
        public r2070_zaldarix fre;

        #region CrossAppDomains
        /// <exclude/>
        public void pxm ()
        {
            // File.Create creates the file or truncates an existing one to zero length. Dispose
            // releases the handle at once, leaving an empty file that is not held open.
            File.Create(this.frd.kek(this.fre)).Dispose();
        }
        #endregion
    }
    #endregion

    #region FixAppDomain
    /// <exclude/>
    public sealed class EG2070_zaldarix
    {
        /// <exclude/>
        public Ew2070_zaldarix puc;

        /// <exclude/>
        public r2070_zaldarix pud;

        #region CrossAppDomains
        /// <exclude/>
        public void web()
        {
            // Same create-or-truncate step as EQ2070_zaldarix.pxm, but driven by puc and pud.
            File.Create(this.puc.kek(this.pud)).Dispose();
        }
        #endregion
    }
    #endregion

    #region FixAppDomain
    /// <exclude/>
    public sealed class Ef2070_zaldarix
    {
        /// <exclude/>
        public Ew2070_zaldarix lbf;

        /// <exclude/>
        public r2070_zaldarix lbg;

        /// <exclude/>
        public byte[] lbh;

        #region CrossAppDomains
        /// <exclude/>
        public void tbd ()
    {
        // FileMode.Open requires the file to exist already. The share mode lets other readers and
        // writers stay open.
        using (FileStream fileStream = new FileStream(this.lbf.kek(this.lbg), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 51))
        {
            // Writing starts at offset 0 but the stream is not truncated. A 100-byte file
            // overwritten with 60 bytes keeps its old bytes 60 through 99.
            fileStream.Position = 0L;
            // For an array, Count<byte>() equals its Length. A null lbh throws
            // ArgumentNullException.
            fileStream.Write(this.lbh, 0, this.lbh.Count<byte>());
            // Pushes buffered bytes to the file before the using block closes the stream.
            fileStream.Flush();
        }
        }
        #endregion
    }
    #endregion
}
