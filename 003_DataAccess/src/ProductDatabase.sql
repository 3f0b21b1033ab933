-- Product database: the tables and columns that NonVolatileSchemaManager requires and reads.
-- INTEGER columns read back as Int64, INT as Int32, SMALLINT as Int16, FLOAT as Double, BIT as Boolean.
CREATE TABLE [Group] ([Id] INTEGER PRIMARY KEY, [Name] NVARCHAR NOT NULL, [Description] NVARCHAR, [GroupType] INTEGER NOT NULL DEFAULT 0, [Ordinal] INTEGER NOT NULL DEFAULT 0, [Updated] DATETIME);
CREATE TABLE [Category] ([Id] INTEGER PRIMARY KEY, [GroupId] INTEGER NOT NULL, [Name] NVARCHAR NOT NULL, [Description] NVARCHAR, [Updated] DATETIME);
CREATE TABLE [Exchange] ([Id] INTEGER PRIMARY KEY, [Name] NVARCHAR NOT NULL, [Abbreviation] NVARCHAR NOT NULL, [Description] NVARCHAR, [Hours] NVARCHAR, [Url] NVARCHAR, [Updated] DATETIME);
CREATE TABLE [Holiday] ([Id] INTEGER PRIMARY KEY, [ExchangeId] INT NOT NULL, [Name] NVARCHAR NOT NULL, [Celebrated] DATETIME, [Updated] DATETIME);
CREATE TABLE [Provider] ([Id] INTEGER PRIMARY KEY, [Name] NVARCHAR NOT NULL, [DisplayName] NVARCHAR NOT NULL, [Server] NVARCHAR, [DataPath] NVARCHAR, [URL] NVARCHAR, [UserName] NVARCHAR, [Password] NVARCHAR, [IsActive] BIT NOT NULL DEFAULT 0, [IsIntraDay] BIT NOT NULL DEFAULT 0);
CREATE TABLE [ExchangeProvider] ([ExchangeId] INTEGER NOT NULL, [ProviderId] INTEGER NOT NULL, [Offset] FLOAT NOT NULL DEFAULT 0, [Updated] DATETIME);
CREATE TABLE [Market] ([Id] INTEGER PRIMARY KEY, [ExchangeId] INT NOT NULL, [Name] NVARCHAR NOT NULL, [MarketType] INT NOT NULL DEFAULT 0, [DisplayFactor] INT NOT NULL DEFAULT 0, [ExchangeSymbol] NVARCHAR NOT NULL, [ContractMonths] INT NOT NULL DEFAULT 0, [ContractSize] INT NOT NULL DEFAULT 0, [ContractUnit] INT NOT NULL DEFAULT 0, [PointValue] FLOAT NOT NULL DEFAULT 0, [TickValue] FLOAT NOT NULL DEFAULT 0, [MinMove] FLOAT NOT NULL DEFAULT 0, [Currency] INT NOT NULL DEFAULT 0, [DailyPriceLimit] FLOAT NOT NULL DEFAULT 0, [IsPricePerUnit] BIT NOT NULL DEFAULT 0, [LicenseCode] NVARCHAR, [Signature] NVARCHAR, [LastTrading] NVARCHAR, [QuotationFactor] FLOAT NOT NULL DEFAULT 1, [URL] NVARCHAR, [Updated] DATETIME);
CREATE TABLE [MarketCategory] ([Id] INTEGER PRIMARY KEY, [CategoryId] INT NOT NULL, [MarketId] INT NOT NULL, [CategoryMarketFlags] INT NOT NULL DEFAULT 0, [Updated] DATETIME);
CREATE TABLE [MarketExtraCategory] ([Id] INTEGER PRIMARY KEY, [CategoryId] INT NOT NULL, [MarketId] INT NOT NULL, [Updated] DATETIME);
CREATE TABLE [Symbol] ([Id] INTEGER PRIMARY KEY, [MarketId] INT NOT NULL, [Name] NVARCHAR NOT NULL, [Description] NVARCHAR NOT NULL, [ContractExpiration] DATETIME, [ContractType] INTEGER NOT NULL DEFAULT 0, [Updated] DATETIME);
CREATE TABLE [Intermarket] ([Id] INTEGER PRIMARY KEY, [MarketId] INT NOT NULL, [ParentMarketId] INT NOT NULL, [IntermarketType] INT NOT NULL DEFAULT 0, [Correlation] FLOAT NOT NULL DEFAULT 0, [Duration] INT NOT NULL DEFAULT 0, [Updated] DATETIME);
CREATE TABLE [Feature] ([Id] INTEGER PRIMARY KEY, [Name] NVARCHAR NOT NULL, [Description] NVARCHAR NOT NULL, [Ordinal] SMALLINT NOT NULL DEFAULT 0, [Updated] DATETIME);
CREATE TABLE [Theme] ([Id] INTEGER PRIMARY KEY, [Name] NVARCHAR NOT NULL, [Description] NVARCHAR);
CREATE TABLE [MarketTheme] ([Id] INTEGER PRIMARY KEY, [ThemeId] INT NOT NULL, [MarketId] INTEGER NOT NULL, [Updated] DATETIME);
CREATE TABLE [Indicator] ([ID] INTEGER PRIMARY KEY, [Name] NVARCHAR NOT NULL, [Abbreviation] NVARCHAR NOT NULL, [Description] NVARCHAR, [GroupType] INT NOT NULL DEFAULT 0, [Region] INTEGER NOT NULL DEFAULT 0, [Axis] INTEGER NOT NULL DEFAULT 0, [Formula] NVARCHAR NOT NULL, [Duration] INT NOT NULL DEFAULT 0, [GroupOrdinal] INT NOT NULL DEFAULT 0, [Flags] INT NOT NULL DEFAULT 0, [LookbackPeriods] INT NOT NULL DEFAULT 0, [LicenseCode] NVARCHAR, [Updated] DATETIME);
CREATE TABLE [IndicatorItem] ([ID] INTEGER PRIMARY KEY, [IndicatorId] INT NOT NULL, [ConstantValue] FLOAT NOT NULL DEFAULT 0, [Format] INT NOT NULL DEFAULT 0, [Name] NVARCHAR NOT NULL, [EditAsType] NVARCHAR, [Abbreviation] NVARCHAR NOT NULL, [Heading] NVARCHAR NOT NULL, [Flags] INTEGER NOT NULL DEFAULT 0, [SeriesIndex] INTEGER NOT NULL DEFAULT 0, [Label] NVARCHAR NOT NULL, [Ordinal] INTEGER NOT NULL DEFAULT 0, [Updated] DATETIME);
CREATE TABLE [IndicatorParameter] ([ID] INTEGER PRIMARY KEY, [IndicatorId] INTEGER NOT NULL, [Name] NVARCHAR NOT NULL, [ParameterValue] NVARCHAR NOT NULL, [ParameterMin] FLOAT, [ParameterMax] FLOAT, [Updated] DATETIME);
-- Required by IsValid, or loaded with the others (SchemaUpdates); nothing reads their columns.
CREATE TABLE [SchemaUpdates] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [Chart] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [Column] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [Expression] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [HistoryGrid] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [HistoryGridColumn] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [IntelliScan] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [IntelliScanColumn] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [IntelliScanView] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [ItemColumn] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [ItemLine] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [Line] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [Settings] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [Template] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [TemplateView] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [View] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [ViewMarket] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [WatchList] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [WatchListColumn] ([Id] INTEGER PRIMARY KEY);
CREATE TABLE [WatchListSymbol] ([Id] INTEGER PRIMARY KEY);
-- One row per market and category, as LoadComplexMarkets and GetMarketIdsByQuery read it.
CREATE VIEW [ComplexMarket] AS
SELECT m.[Id] AS [MarketId], m.[Name] AS [MarketName], mc.[Id] AS [MarketCategoryId], m.[MarketType], c.[Id] AS [CategoryId], c.[Name] AS [CategoryName],
       g.[Id] AS [GroupId], g.[Name] AS [GroupName], g.[GroupType], g.[Ordinal] AS [GroupOrdinal], m.[ExchangeSymbol], m.[ExchangeId], m.[LicenseCode], m.[Signature],
       mc.[CategoryMarketFlags] AS [Flags]
FROM [Market] m JOIN [MarketCategory] mc ON mc.[MarketId] = m.[Id] JOIN [Category] c ON c.[Id] = mc.[CategoryId] JOIN [Group] g ON g.[Id] = c.[GroupId];
