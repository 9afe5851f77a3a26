namespace $RootNamespace$;

interface

uses
  System.Runtime.InteropServices;

type
  /// <summary>
  /// An explorer bar that the add-on shows in Internet Explorer.
  /// </summary>
  [ComVisible(true), Guid('$ClassGuid$')]
  $ClassName$ = public class(ObroVik.IE.ADXIEBar)
  public
    constructor;
  end;

implementation

constructor $ClassName$;
begin
end;

end.
