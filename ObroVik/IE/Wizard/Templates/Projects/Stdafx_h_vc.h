#pragma once

#using <System.dll>
