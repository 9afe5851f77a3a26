<?xml version="1.0" encoding="utf-8"?>
<Project DefaultTargets="Build" $ToolsVersion$ xmlns="http://schemas.microsoft.com/developer/msbuild/2003">
  <PropertyGroup>
    <Configuration Condition=" '$(Configuration)' == '' ">Debug</Configuration>
    <Platform Condition=" '$(Platform)' == '' ">AnyCPU</Platform>
    <ProjectGuid>$ProjectGuid$</ProjectGuid>
    <OutputType>Library</OutputType>
    <RootNamespace>$RootNamespace$</RootNamespace>
    <AssemblyName>$AssemblyName$</AssemblyName>
    $TargetFrameworkVersion$
    <SignAssembly>true</SignAssembly>
    <AssemblyOriginatorKeyFile>$SNKName$</AssemblyOriginatorKeyFile>
  </PropertyGroup>
  <PropertyGroup Condition=" '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' ">
    <DebugSymbols>true</DebugSymbols>
    <Optimize>false</Optimize>
    <OutputPath>bin\Debug\</OutputPath>
    <RegisterForComInterop>false</RegisterForComInterop>
  </PropertyGroup>
  <PropertyGroup Condition=" '$(Configuration)|$(Platform)' == 'Release|AnyCPU' ">
    <DebugSymbols>false</DebugSymbols>
    <Optimize>true</Optimize>
    <OutputPath>bin\Release\</OutputPath>
    <RegisterForComInterop>false</RegisterForComInterop>
  </PropertyGroup>
  <ItemGroup>
    $OBDELIXLibrary$
    $SHDocVw$
    $mshtml$
    <Reference Include="System" />
    <Reference Include="System.Drawing" />
    <Reference Include="System.Windows.Forms" />
  </ItemGroup>
  <ItemGroup>
    <Compile Include="IEToolbarModule.pas" />
    <Compile Include="Properties\AssemblyInfo.pas" />
    <EmbeddedResource Include="Icons.resx" />
    <EmbeddedResource Include="Properties\Resources.resx" />
    <None Include="Properties\Settings.settings" />
  </ItemGroup>
  <ItemGroup>
    <None Include="$SNKName$" />
    <None Include="Loader\adxloader.dll" />
    <None Include="Loader\adxloader64.dll" />
    <None Include="Loader\adxloader.dll.manifest" />
    <None Include="Resources\SampleIcon1.ico" />
    <None Include="Resources\SampleIcon2.ico" />
  </ItemGroup>
  <Import Project="$(MSBuildExtensionsPath)\RemObjects Software\Oxygene\RemObjects.Oxygene.targets" />
</Project>
